/*
 * Holds the settings and pointer state of a chart legend box, and lays out and draws its two
 * scroll bars. Most property setters store a value and then call OnPropertyChanged. That method
 * keeps the scroll bar colors in step, copies the offset into the stored position after a user
 * drag, and then forwards to the base. Pointer input reaches InteractiveDeviceStateChanged: while
 * hovering it finds which border the pointer is on, SetProperCursor turns that into a resize
 * cursor, and in the Resize state it moves the box edges by the pointer delta. Series-title routed
 * handlers go onto the chart when one is attached, or wait in a store until SetNewParent reaches a
 * chart. The scroll bars exist only while AutoSize is off, and DrawHorizontalScrollBar and
 * DrawVerticalScrollBar draw them.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Annotations;
namespace ElvaRo.WPF.Charting.Views {

/// <summary>
/// LegendBox shows the series names and line/point styles in a box.
/// </summary>
[Serializable]
[System.ComponentModel.Description("LegendBox shows the series names and line/point styles in a box.")]
public class LegendBoxBase : DraggableObject
{
	// Fields that this class reads and writes and that none of its files declared.
	internal bool m_bNeedRedraw;
	internal object m_obj;
	internal object m_objMouseDown;
	// The legend entry owner whose check box was released on (visibility to toggle) and whose title was
	// clicked or hovered; set by LegendBoxObject's hit tests, read and reset by the views.
	internal object m_seriesVisibleStateChanged;
	internal object m_seriesTitleMouseStateChanged;

	// Fields that this class reads and writes and that none of its files declared.
	internal global::ElvaRo.WPF.Charting.PointDouble2D rbkqc;

  #region constants

  /// <summary>Minimum width of the legend box in pixels. Sizing limit used with AutoResize.</summary>
  internal static readonly int MinWidth = 50;
  
  /// <summary>Minimum height of the legend box in pixels. Sizing limit used with AutoResize.</summary>
  internal static readonly int MinHeight = 25;

  /// <summary>
  /// Hit margin outside the box, taken from the system resize frame border width. IsPositionOver
  /// and the border hit test in InteractiveDeviceStateChanged both add it, so the pointer counts as
  /// over the box, or on its left or right edge, a few pixels outside the drawn rectangle.
  /// </summary>
  private static int OutsidePixelMarginHorizontal = (int) System.Windows.SystemParameters.ResizeFrameVerticalBorderWidth;
  /// <summary>
  /// Vertical counterpart of the margin above, taken from the system resize frame border height. It
  /// widens the top and bottom hit bands and the vertical range of IsPositionOver in the same way.
  /// </summary>
  private static int OutsidePixelMarginVertical = (int)System.Windows.SystemParameters.ResizeFrameHorizontalBorderHeight;

  #endregion

  #region routed events

  /// <summary>
  /// Occurs when a user interactive device is pressed down on a series title.
  /// </summary>
  [NonSerialized]
  [System.ComponentModel.Description("Occurs when a user interactive device is pressed down on a series title.")]
  public static System.Windows.RoutedEvent SeriesTitleMouseDownEvent = System.Windows.EventManager.RegisterRoutedEvent(
    "SeriesTitleMouseDown",
    System.Windows.RoutingStrategy.Bubble,
    typeof(SeriesTitleUserActionEventHandler),
    typeof(LegendBoxBase));

  /// <summary>
  /// With a chart attached, a handler is registered directly on the chart's routed event. Before
  /// that, it is parked in m_routedEventStore, and SetNewParent adds it to the chart once one is
  /// reached. RaiseSeriesTitleEvent raises this event for ButtonDown.
  /// </summary>
  public event System.Windows.RoutedEventHandler SeriesTitleMouseDown
  {
    add    { if(m_Chart!=null) m_Chart.AddHandler(SeriesTitleMouseDownEvent   , value); else m_routedEventStore.Add(SeriesTitleMouseDownEvent    , value);}
    remove { if(m_Chart!=null) m_Chart.RemoveHandler(SeriesTitleMouseDownEvent, value); }
  }

  /// <summary>
  /// Occurs when a user interactive device button is released over a series title.
  /// </summary>
  [NonSerialized]
  [System.ComponentModel.Description("Occurs when a user interactive device button is released over a series title.")]
  public static System.Windows.RoutedEvent SeriesTitleMouseUpEvent = System.Windows.EventManager.RegisterRoutedEvent(
    "SeriesTitleMouseUp",
    System.Windows.RoutingStrategy.Bubble,
    typeof(SeriesTitleUserActionEventHandler),
    typeof(LegendBoxBase));

  /// <summary>
  /// Same attach-or-park pattern as SeriesTitleMouseDown. RaiseSeriesTitleEvent raises this event
  /// for ButtonUp.
  /// </summary>
  public event System.Windows.RoutedEventHandler SeriesTitleMouseUp
   {
    add { if(m_Chart!=null) m_Chart.AddHandler(SeriesTitleMouseUpEvent, value); else m_routedEventStore.Add(SeriesTitleMouseUpEvent, value);}
    remove{if(m_Chart!=null) m_Chart.RemoveHandler(SeriesTitleMouseUpEvent, value); }
   }

  /// <summary>
  /// Occurs when a user interactive device button is clicked on a series title.
  /// </summary>
  [NonSerialized]
  [System.ComponentModel.Description("Occurs when a user interactive device button is clicked on a series title.")]
  public static System.Windows.RoutedEvent SeriesTitleMouseClickEvent = System.Windows.EventManager.RegisterRoutedEvent(
    "SeriesTitleMouseClick",
    System.Windows.RoutingStrategy.Bubble,
    typeof(SeriesTitleUserActionEventHandler),
    typeof(LegendBoxBase));

  /// <summary>
  /// Same attach-or-park pattern as SeriesTitleMouseDown. RaiseSeriesTitleEvent raises this event
  /// for ButtonClicked.
  /// </summary>
  public event System.Windows.RoutedEventHandler SeriesTitleMouseClick
  {
    add { if(m_Chart!=null) m_Chart.AddHandler(SeriesTitleMouseClickEvent, value); else m_routedEventStore.Add(SeriesTitleMouseClickEvent, value);}
    // With no chart attached, the handler is taken out of the parked store, so SetNewParent will
    // not attach it later.
    remove { if(m_Chart!=null) m_Chart.RemoveHandler(SeriesTitleMouseClickEvent, value); else m_routedEventStore.Remove(SeriesTitleMouseClickEvent, value);}

  }


  /// <summary>
  /// Occurs when a mouse button is double-clicked on a series title.
  /// </summary>
  [NonSerialized]
  [System.ComponentModel.Description("Occurs when a mouse button is double-clicked on a series title.")]
  public static System.Windows.RoutedEvent SeriesTitleMouseDoubleClickEvent = System.Windows.EventManager.RegisterRoutedEvent(
    "SeriesTitleMouseDoubleClick",
    System.Windows.RoutingStrategy.Bubble,
    typeof(SeriesTitleUserActionEventHandler),
    typeof(LegendBoxBase));

  /// <summary>
  /// Same attach-or-park pattern as SeriesTitleMouseDown. RaiseSeriesTitleEvent raises this event
  /// for ButtonDoubleClicked.
  /// </summary>
  public event System.Windows.RoutedEventHandler SeriesTitleMouseDoubleClick
  {
    add { if(m_Chart!=null) m_Chart.AddHandler(SeriesTitleMouseDoubleClickEvent, value); else m_routedEventStore.Add(SeriesTitleMouseDoubleClickEvent, value); }
    remove { if(m_Chart!=null) m_Chart.RemoveHandler(SeriesTitleMouseDoubleClickEvent, value); }

  }

  /// <summary>
  /// The delegate to use for handlers that receive the SeriesTitleMouseAction event.
  /// </summary>
  [System.ComponentModel.Description("The delegate to use for handlers that receive the SeriesTitleMouseAction event.")]
  public delegate void SeriesTitleUserActionEventHandler(object sender, SeriesTitleUserActionEventArgs e);
  #endregion

  #region enums

  #region LegendBoxScrollBarVisibility

  /// <summary>
  /// Legend box scroll bar visibility values.
  /// </summary>
  public enum LegendBoxScrollBarVisibility
  {
    /// <summary>
    /// Scroll bars are not visible.
    /// </summary>
    None,

    /// <summary>
    /// Only horizontal scroll bar is visible.
    /// </summary>
    Horizontal,

    /// <summary>
    /// Only vertical scroll bar is visible.
    /// </summary>
    Vertical,

    /// <summary>
    /// Both horizontal and vertical scroll bars are visible.
    /// </summary>
    Both,
    /// <summary>
    /// Because DoNotShow shares the value of None, the None checks in the draw methods also skip
    /// both bars for DoNotShow.
    /// </summary>
    DoNotShow = None // alias: no scroll bars shown
  };

  #endregion
  #endregion

  #region fields

  #region internal enum ResizeBorder
  /// <summary>
  /// Tells which edge or corner of the box the pointer has grabbed. InteractiveDeviceStateChanged
  /// sets it, SetProperCursor maps it to a cursor, and the Resize branch uses it to decide which of
  /// position and size follow the pointer.
  /// </summary>
  internal enum ResizeBorder
  {
    None,          // invalid resizing
    Left,     // left border
    Top,      // top border
    Right,    // right border
    Bottom,   // bottom border

    TopLeft, // left top corner
    TopRight,  // right top corner
    BottomLeft,   // left bottom corner
    BottomRight,    // right bottom corner

  };
  #endregion

  /// <summary>
  /// Offset from the location that Position gives. SetOffset and CreateOffset dispose the previous
  /// point before replacing it. After a user drag, OnPropertyChanged copies its X and Y into
  /// m_iPositionX and m_iPositionY.
  /// </summary>
  internal PointIntXY m_offset;
  /// <summary>
  /// Starts at BottomRight. PositionPropertyChangedCallback changes it, followed by an
  /// invalidation. SetPositionValue changes it without one.
  /// </summary>
  internal LegendBoxPosition m_position = LegendBoxPosition.BottomRight;
  /// <summary>
  /// While AutoSize is off, the Layout and AutoSize setters reduce the row-span and column-span
  /// layouts to plain Horizontal and Vertical.
  /// </summary>
  internal LegendBoxLayout m_layout;
  // Measured layout of the box (src/LegendBoxStructs.cs; the 3D/XY/pie/polar views build its subclasses), read by the chart's legend drawing.
  [NonSerialized] internal global::LegendBoxLayout m_layoutInfo;
  internal bool m_bUseSeriesTitlesColors;
  /// <summary>
  /// Owned fill. Replacing it disposes the old one, and its gradient color also colors the scroll
  /// bar arrow symbols, so CreateScrollBars reads it.
  /// </summary>
  internal Fill m_fill;
  /// <summary>
  /// Owned shadow. CreateShadow makes a visible default offset by 2 pixels; SetShadow adopts a
  /// given one or falls back to that default.
  /// </summary>
  internal Shadow m_shadow;
  internal bool m_bShowCheckboxes = true;
  /// <summary>
  /// Border thickness in pixels, kept at 0 or more by BorderWidth. It also sets the inner depth of
  /// the resize grab bands, and at 0 the border hit test is skipped, so the box cannot be resized
  /// by mouse.
  /// </summary>
  internal int m_iBorderWidth = 1;
  internal bool m_bMoveFromSeriesTitle = true;

  /// <summary>
  /// The bars exist only after CreateScrollBars, which runs when AutoSize is turned off or a size
  /// is assigned. DisposeScrollBars disposes them and sets both to null when AutoSize goes back on.
  /// </summary>
  internal HorizontalScrollBar m_horizontalScrollBar;
  internal VerticalScrollBar m_verticalScrollBar;

  /// <summary>
  /// Manual size, used when AutoSize is off. Mouse resizing in InteractiveDeviceStateChanged adds
  /// or subtracts pointer deltas to these fields directly, without going through the Width and
  /// Height setters.
  /// </summary>
  internal int m_iHeight;
  internal int m_iWidth;

  internal bool m_bShowIcons = true;
  internal bool m_bHighlightSeriesWhenMouseOverTitle = true;
  internal LegendBoxScrollBarVisibility m_scrollBarVisibility = LegendBoxScrollBarVisibility.Both;

  /// <summary>
  /// Starts true, so a new box has no scroll bars until a size is assigned or AutoSize is cleared.
  /// </summary>
  internal bool m_bAutoSize = true;
  /// <summary>
  /// When false, the border hit test is skipped and m_resizeBorder stays None. No resize cursor
  /// appears, and a Resize step changes nothing.
  /// </summary>
  internal bool m_bAllowMouseResize = true;

  /// <summary>
  /// Holds the routed handlers subscribed before a chart is known. It is not serialized, so
  /// OnLegendBoxDeserialized creates a fresh, empty store.
  /// </summary>
  [NonSerialized] private LegendBoxRoutedEventStore m_routedEventStore = new LegendBoxRoutedEventStore();

  /// <summary>
  /// Each color is kept twice: a ColorRD for rendering, which is not serialized, and a WPF Color,
  /// which is. Setters update both through ChartTools.SetColorAndUpdateColorRD. InitializeLegendBox
  /// derives the WPF copies from these defaults, and OnLegendBoxDeserialized rebuilds the ColorRD
  /// copies from the saved WPF ones.
  /// </summary>
  [NonSerialized] internal ColorRD m_colorHighlightSeriesTitle                = ColorRD.Yellow;
  internal        System.Windows.Media.Color m_colorHighlightSeriesTitleUI;

  [NonSerialized] internal ColorRD m_colorBorder          = ((System.Windows.Media.Color)DefaultColors.LegendBoxBorder).ToColorRD();
  internal System.Windows.Media.Color m_colorBorderUI;

  [NonSerialized] internal ColorRD m_colorCheckBox       = ((System.Windows.Media.Color)DefaultColors.LegendBoxCheckBox).ToColorRD();
  internal System.Windows.Media.Color m_colorCheckBoxUI;

  [NonSerialized] internal ColorRD m_colorCheckMark        = ((System.Windows.Media.Color)DefaultColors.LegendBoxCheckMark).ToColorRD();
  internal System.Windows.Media.Color m_colorCheckMarkUI;

  [NonSerialized] internal ColorRD m_colorSeriesTitle    = ((System.Windows.Media.Color)DefaultColors.LegendBoxText).ToColorRD();
  internal System.Windows.Media.Color m_colorSeriesTitleUI;

  [NonSerialized] internal ColorRD m_colorSeriesValue      = ((System.Windows.Media.Color)DefaultColors.LegendBoxText).ToColorRD();
  internal System.Windows.Media.Color m_colorSeriesValueUI;

  [NonSerialized] internal ColorRD m_colorUnits        = ((System.Windows.Media.Color)DefaultColors.LegendBoxText).ToColorRD();
  internal System.Windows.Media.Color m_colorUnitsUI;

  /// <summary>
  /// Stored check box size, returned by CheckBoxSize. The working m_iCheckBoxSize is copied from it
  /// in the constructor, in the CheckBoxSize setter and after deserialization.
  /// </summary>
  internal int m_iLegendBoxCheckBoxSizeBase = 15;

  /// <summary>Calculated rect for legend box.</summary>
  [NonSerialized]internal RectangleRD m_rectLegendBox;
  internal CheckmarkStyle m_checkMarkStyle;

  // m_checkBoxObject / m_titleObject: the entries whose check box / title the pointer acted on = m_seriesVisibleStateChanged / m_seriesTitleMouseStateChanged (set by LegendBoxObject)

  [NonSerialized] internal RectangleXY m_renderedRect;
  /// <summary>
  /// Pixel position of the box's top-left corner. SetItemDragPosition sets it from the box rect
  /// during a drag, OnPropertyChanged sets it from the offset after a drag, and Left and Top resize
  /// steps shift it by the pointer delta.
  /// </summary>
  [NonSerialized] internal int m_iPositionY;
  [NonSerialized] internal int m_iPositionX;
  [NonSerialized] internal int m_iContentWidth;
  [NonSerialized] internal int m_iContentHeight;
  // Box size at the last layout: a change frees the view's legend icon data.
  [NonSerialized] internal int m_iPreviousLegendBoxWidth;
  [NonSerialized] internal int m_iPreviousLegendBoxHeight;
  /// <summary>
  /// Set once Height or Width has been assigned explicitly. Nothing here clears them.
  /// </summary>
  [NonSerialized] internal bool m_bWidthSet;
  [NonSerialized] internal bool m_bHeightSet;
  // A series title in the box is highlighted by the pointer (ViewXY's move pass sets and reads it).
  [NonSerialized] internal bool m_bHasInternallyHighlightedTitle;
  [NonSerialized] internal ResizeBorder m_resizeBorder;
  /// <summary>
  /// Pointer position at the last border hit test or resize step. Each Resize step applies only the
  /// delta from here and then moves it to the current pointer, so movement is not counted twice.
  /// </summary>
  [NonSerialized] private int m_iResizeLastX;
  [NonSerialized] private int m_iResizeLastY;
  [NonSerialized] internal bool m_bContentChanged;
  /// <summary>
  /// Backing delegate for CheckBoxStateChanged. The accessors update it without locks, and
  /// RaiseCheckBoxStateChanged hands it to the chart.
  /// </summary>
  [NonSerialized] private CheckBoxStateChangedHandler m_checkBoxStateChanged;

  /// <summary>
  /// Each font is kept as a serialized WpfFont reference plus a non-serialized SharedFont built
  /// from it. SetFont keeps the pair in step, and OnLegendBoxDeserialized rebuilds the SharedFont.
  /// </summary>
  [NonSerialized] internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontSeriesTitle;
  internal WpfFont m_fontSeriesTitleRef;
  [NonSerialized] internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontValueText;
  internal WpfFont m_fontValueTextRef;
  [NonSerialized] internal global::ElvaRo.RenderingDefinitions.SharedFont m_fontUnitsText;
  internal WpfFont m_fontUnitsTextRef;
  #endregion

  #region events

  #region CheckBoxStateChanged

  /// <summary>
  /// The delegate to use for handlers that receive the CheckBoxStateChanged event.
  /// </summary>
  [System.ComponentModel.Description("The delegate to use for handlers that receive the CheckBoxStateChanged event.")]
  public delegate void CheckBoxStateChangedHandler(object sender, CheckBoxStateChangedEventArgs e);

  /// <summary>
  /// Occurs when the state of a series title check box has changed.
  /// </summary>
  [System.ComponentModel.Description("Occurs when the state of a series title check box has changed.")]
  public virtual event CheckBoxStateChangedHandler CheckBoxStateChanged
  {
    // Lock-free subscribe: combine the handler onto a snapshot and publish the result with
    // CompareExchange. If another thread replaced the field in between, the returned value differs
    // from the snapshot, and the loop retries with that newer list.
    add
    {
      CheckBoxStateChangedHandler checkBoxStateChanged = m_checkBoxStateChanged;
      CheckBoxStateChangedHandler previousCheckBoxStateChanged;

      do
      {
        previousCheckBoxStateChanged = checkBoxStateChanged;
        CheckBoxStateChangedHandler newCheckBoxStateChanged =
          (CheckBoxStateChangedHandler) System.Delegate.Combine(previousCheckBoxStateChanged, value);
        checkBoxStateChanged = System.Threading.Interlocked.CompareExchange<CheckBoxStateChangedHandler>(
          ref m_checkBoxStateChanged, 
          newCheckBoxStateChanged, 
          previousCheckBoxStateChanged);
      } while (checkBoxStateChanged != (object)previousCheckBoxStateChanged);
    }
    // Lock-free unsubscribe with the same retry loop as add. Delegate.Remove returns the list
    // unchanged when the handler is not in it, so the first exchange then succeeds and the loop
    // ends.
    remove
    {
      CheckBoxStateChangedHandler checkBoxStateChanged = m_checkBoxStateChanged;
      CheckBoxStateChangedHandler previousCheckBoxStateChanged;

      do
      {
        previousCheckBoxStateChanged = checkBoxStateChanged;
        CheckBoxStateChangedHandler newCheckBoxStateChanged =
          (CheckBoxStateChangedHandler) System.Delegate.Remove(previousCheckBoxStateChanged, value);
        checkBoxStateChanged = System.Threading.Interlocked.CompareExchange<CheckBoxStateChangedHandler>(
          ref m_checkBoxStateChanged, 
          newCheckBoxStateChanged, 
          previousCheckBoxStateChanged);
      } while (checkBoxStateChanged != (object)previousCheckBoxStateChanged);
    }
  }
  #endregion

  #endregion

  #region properties

  #region LegendBox_Visible

  /// <summary>
  /// Is legend box visible.
  /// </summary>
  [System.ComponentModel.Description("Is legend box visible.")]
  public bool Visible
    {
    get { return m_bVisible; }
    set
      {
      m_bVisible = value;
      // Most setters store the value and then call OnPropertyChanged. It keeps the scroll bar
      // colors and the dragged position in step before passing the change on to the base.
      OnPropertyChanged(this, this, 16u, "");
      }
    }
  #endregion

  #region LegendBox_Offset

  /// <summary>
  /// Offset from location calculated by Position property.
  /// </summary>
  [System.ComponentModel.Description("Offset from location calculated by Position property.")]
  public PointIntXY Offset
    {
    get { return m_offset; }
    set
      {
      // SetOffset disposes the old point unless the same instance is passed again. Assigning null
      // creates a fresh (0,0) offset.
      SetOffset(value);
      OnPropertyChanged(this, this, 16u, "");
      }
    }

  /// <summary>Offset is set with this method.</summary>
  protected virtual void CreateOffset()
    {
    // Any existing point is disposed first. The new point is created at (0,0) with this box as its
    // owner.
    if (m_offset != null)
      m_offset.Dispose();
    m_offset= new PointIntXY(this, 0, 0);
    }
  #endregion

  #region CheckBoxBorderWidth

  /// <summary>
  /// LegendBox checkbox border width.
  /// </summary>
  [System.ComponentModel.Description("LegendBox checkbox border width.")]
  public int CheckBoxBorderWidth
    {
    // The backing field is not serialized, so after deserialization OnLegendBoxDeserialized sets
    // it back to 3 instead of the assigned value.
    get { return m_iCheckBoxBorderWidth; }
    set
      {
      m_iCheckBoxBorderWidth = value;
      OnPropertyChanged(this, this, 16u, "");
      }
    }
  #endregion

  #region LegendBox_CheckMarkStyle

  /// <summary>
  /// LegendBox checkbox marker style.
  /// </summary>
  [System.ComponentModel.Description("LegendBox checkbox marker style.")]
  public CheckmarkStyle CheckMarkStyle
    {
    get { return m_checkMarkStyle; }
    set
      {
      m_checkMarkStyle = value;
      OnPropertyChanged(this, this, 16u, "");
      }
  }
  #endregion

  #region LegendBox_Layout

  /// <summary>
  /// LegendBox Layout.
  /// </summary>
  [System.ComponentModel.Description("LegendBox Layout.")]
  public LegendBoxLayout Layout
    {
    get { return m_layout; }
    set
    {
      // Only while AutoSize is off: span layouts are reduced to their plain forms, and an
      // unchanged result returns without a notification. For example, HorizontalRowSpan while
      // Horizontal is set stores nothing. With AutoSize on, any value is stored and notified.
      if (!m_bAutoSize)
      {
        if (value == LegendBoxLayout.HorizontalRowSpan)
          value = LegendBoxLayout.Horizontal;
        else if (value == LegendBoxLayout.VerticalColumnSpan)
          value = LegendBoxLayout.Vertical;

        if (value == m_layout)
          return;
      }

      m_layout = value;
      OnPropertyChanged(this, this, 16u, "");
    }
  }
  #endregion

  #region LegendBox_ShowCheckboxes

  /// <summary>
  /// Show checkboxes for selecting visibility of series.
  /// </summary>
  [System.ComponentModel.Description("Show checkboxes for selecting visibility of series.")]
  public bool ShowCheckboxes
    {
    get { return m_bShowCheckboxes; }
    set
      {
      m_bShowCheckboxes = value;
      OnPropertyChanged(this, this, 16u, "");
      }
    }
  #endregion

  #region CheckboxColor

  /// <summary>
  /// Checkbox color.
  /// </summary>
  [System.ComponentModel.Description("Checkbox color.")]
  public System.Windows.Media.Color CheckBoxColor
    {
    get { return m_colorCheckBoxUI; }
    set
      {
      // Updates the WPF color and its rendering ColorRD together. The same helper backs every
      // color property here.
      ChartTools.SetColorAndUpdateColorRD(ref m_colorCheckBoxUI, value, ref m_colorCheckBox);
      OnPropertyChanged(this, this, 16u, "");
      }
    }
  #endregion

  #region CheckMarkColor

  /// <summary>
  /// Checkbox mark color.
  /// </summary>
  [System.ComponentModel.Description("Checkbox mark color.")]
  public System.Windows.Media.Color CheckMarkColor
    {
    get { return m_colorCheckMarkUI; }
    set 
      {
      ChartTools.SetColorAndUpdateColorRD(ref m_colorCheckMarkUI, value, ref m_colorCheckMark);
      OnPropertyChanged(this, this, 16u, "");
      }
  }
  #endregion

  #region LegendBox_FontSeriesTitle

  /// <summary>
  /// Series title font.
  /// </summary>
  [System.ComponentModel.Description("Series title font.")]
  public WpfFont SeriesTitleFont
    {
    get
      {
      return m_fontSeriesTitleRef;
      }
    set
      {
        // SetFont disposes the previous font unless the same object is assigned again. It then
        // adopts the new one and rebuilds the SharedFont used for rendering.
        SetFont(value, ref m_fontSeriesTitleRef, ref m_fontSeriesTitle);
        OnPropertyChanged(this, this, 16u, "");
      }
    }

  void CreateSeriesTitleFont()
    {
      // Builds the default SharedFont first and then derives the serialized WpfFont from it, the
      // reverse of the conversion SetFont does.
      m_fontSeriesTitle = DefaultFonts.Create(FontUsage.Default);
    m_fontSeriesTitleRef = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontSeriesTitle, this);
    }
  #endregion

  #region SeriesTitleColor

  /// <summary>
  /// Series title color.
  /// </summary>
  [System.ComponentModel.Description("Series title color.")]
  public System.Windows.Media.Color SeriesTitleColor
    {
    get { return m_colorSeriesTitleUI; }
    set
      {
      ChartTools.SetColorAndUpdateColorRD(ref m_colorSeriesTitleUI, value, ref m_colorSeriesTitle);
      OnPropertyChanged(this, this, 16u, "");
      }
  }
  #endregion

  #region LegendBox_FontValueText

  /// <summary>
  /// Series value label font.
  /// </summary>
  [System.ComponentModel.Description("Series value label font.")]
  public WpfFont ValueLabelFont
  {
    get
    {
      return m_fontValueTextRef;
    }
    set
    {
      SetFont(value, ref m_fontValueTextRef, ref m_fontValueText);
      OnPropertyChanged(this, this, 16u, "");
    }
  }

  void CreateValueLabelFont()
  {
    // Same order as CreateSeriesTitleFont: default SharedFont first, then the WpfFont derived from
    // it.
    m_fontValueText = DefaultFonts.Create(FontUsage.Default);
    m_fontValueTextRef = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontValueText, this);
  }
  #endregion

  #region ValueLabelColor

  /// <summary>
  /// Series value label color.
  /// </summary>
  [System.ComponentModel.Description("Series value label color.")]
  public System.Windows.Media.Color ValueLabelColor
    {
    get { return m_colorSeriesValueUI; }
    set
      {
      ChartTools.SetColorAndUpdateColorRD(ref m_colorSeriesValueUI, value, ref m_colorSeriesValue);
      OnPropertyChanged(this, this, 16u, "");
      }
  }
  #endregion

  #region LegendBox_FontUnitsText

  /// <summary>
  /// Units text font.
  /// </summary>
  [System.ComponentModel.Description("Units text font.")]
  public WpfFont UnitsFont
    {
    get
      {
      return m_fontUnitsTextRef;
      }
    set
      {
      SetFont(value, ref m_fontUnitsTextRef, ref m_fontUnitsText);
      OnPropertyChanged(this, this, 16u, "");
      }
    }

  void CreateUnitsFont()
    {
      // Same order as CreateSeriesTitleFont: default SharedFont first, then the WpfFont derived
      // from it.
      m_fontUnitsText = DefaultFonts.Create(FontUsage.Default);
      m_fontUnitsTextRef = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontUnitsText, this);
    }
  #endregion

  #region UnitsColor

  /// <summary>
  /// Units text color.
  /// </summary>
  [System.ComponentModel.Description("Units text color.")]
  public System.Windows.Media.Color UnitsColor
    {
    get { return m_colorUnitsUI; }
    set
      {
      ChartTools.SetColorAndUpdateColorRD(ref m_colorUnitsUI, value, ref m_colorUnits);
      OnPropertyChanged(this, this, 16u, "");
      }
  }
  #endregion

  #region LegendBox_UseSeriesTitlesColors

  /// <summary>
  /// Use series title color.
  /// </summary>
  [System.ComponentModel.Description("Use series title color.")]
  public bool UseSeriesTitlesColors
    {
    get { return m_bUseSeriesTitlesColors; }
    set
      {
      m_bUseSeriesTitlesColors = value;
      OnPropertyChanged(this, this, 16u, "");
      }
    }
  #endregion

  #region LegendBox_Fill

  /// <summary>
  /// Fill.
  /// </summary>
  [System.ComponentModel.Description("Fill.")]
  public Fill Fill
    {
    get { return m_fill; }
    set
      {
      // SetFill ignores a second assignment of the same instance. Otherwise it disposes the old
      // fill, and a null value produces a default fill through CreateFill.
      SetFill(value);
      OnPropertyChanged(this, this, 96u, "");
      }
    }

  void CreateFill()
    {
    // Default colors come from DefaultColors.LegendBox and LegendBoxGradient. The gradient color
    // is also read by CreateScrollBars and UpdateScrollBarColors for the arrow symbols.
    if (m_fill != null)
      m_fill.Dispose();

    m_fill= new Fill(this);
    ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorUI, DefaultColors.LegendBox, ref m_fill.m_color);
    ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorGradientUI, DefaultColors.LegendBoxGradient, ref m_fill.m_colorGradient);
    }
  #endregion

  #region LegendBox_Shadow

  /// <summary>
  /// Shadow beneath the LegendBox.
  /// </summary>
  [System.ComponentModel.Description("Shadow beneath the LegendBox.")]
  public Shadow Shadow
    {
    get { return m_shadow; }
    set
      {
      // SetShadow adopts the given shadow and reparents it to this box. Null produces a default
      // one through CreateShadow.
      SetShadow(value);
      OnPropertyChanged(this, this, 16u, "");
      }
    }

  void CreateShadow()
    {
    // The default shadow is visible, offset 2 pixels right and 2 pixels down, and colored from
    // DefaultColors.LegendBoxShadow.
    if (m_shadow != null)
      m_shadow.Dispose();

    m_shadow= new Shadow(this);
    ChartTools.SetColorAndUpdateColorRD(ref m_shadow.m_colorUI, DefaultColors.LegendBoxShadow, ref m_shadow.m_color);

    m_shadow.m_offset.m_iX= 2;
    m_shadow.m_offset.m_iY= 2;
    m_shadow.m_bVisible= true;
    }
  #endregion

  #region LegendBox_BorderWidth

  /// <summary>
  /// Border width.
  /// </summary>
  [System.ComponentModel.Description("Border width.")]
  public int BorderWidth
    {
    get { return m_iBorderWidth; }
    set
      {
      // Negative widths are clamped to 0, which also turns off the mouse-resize hit test.
      if (value < 0) value= 0;
      m_iBorderWidth= value;
      OnPropertyChanged(this, this, 16u, "");
      }
    }
  #endregion

  #region BorderColor

  /// <summary>
  /// Border color.
  /// </summary>
  [System.ComponentModel.Description("Border color.")]
  public System.Windows.Media.Color BorderColor
    {
    get { return m_colorBorderUI; }
    set
      {
      ChartTools.SetColorAndUpdateColorRD(ref m_colorBorderUI, value, ref m_colorBorder);
      OnPropertyChanged(this, this, 16u, "");
      }
    }

  /// <summary>
  /// Blends by a gradient step of 50 toward white unless some channel is already 255; in that case
  /// it blends toward black. For example, (200,100,50) has no 255 channel and moves toward white,
  /// while (255,0,0) moves toward black.
  /// </summary>
  internal static ColorRD GetContrastColor(ColorRD color)
    {
    byte r= color.R, g= color.G, b= color.B;

    if (r != 255 && g != 255 && b != 255)
      return color.CalculateGradient(ColorRD.White, 50);
    else
      return color.CalculateGradient(ColorRD.Black, 50);
    }
  #endregion

  #region LegendBox_MoveFromSeriesTitle

  /// <summary>
  /// Allow LegendBox moving from series title, which prevents sending messages from the series title clicks.
  /// </summary>
  [System.ComponentModel.Description("Allow LegendBox moving from series title, which prevents sending messages from the series title clicks.")]
  public bool MoveFromSeriesTitle
    {
    get { return m_bMoveFromSeriesTitle; }
    set
      {
      // Only stores the flag; no change notification is raised.
      m_bMoveFromSeriesTitle= value;
    }
    }
  #endregion

  #region LegendBox_HighlightSeriesOnTitle

  /// <summary>
  /// Highlight series, if user interactive device is over it or title on legend box.
  /// </summary>
  [System.ComponentModel.Description("Highlight series, if user interactive device is over it or title on legend box.")]
  public bool HighlightSeriesOnTitle
    {
    get { return m_bHighlightSeriesWhenMouseOverTitle; }
    set
      {
      // InteractiveDeviceStateChanged does not read this flag, but
      // LegendBoxTitleStateUpdateEnabled does, so turning it off stops title state updates
      // whatever the pointer state.
      m_bHighlightSeriesWhenMouseOverTitle= value;
      OnPropertyChanged(this, this, 0u, "");
    }
  }
  #endregion

  #region LegendBox_HighlightSeriesTitleColor

  /// <summary>
  /// Highlighted series title color on legend box.
  /// </summary>
  [System.ComponentModel.Description("Highlighted series title color on legend box.")]
  public System.Windows.Media.Color HighlightSeriesTitleColor
    {
    get { return m_colorHighlightSeriesTitleUI; }
    set
      {
      ChartTools.SetColorAndUpdateColorRD(ref m_colorHighlightSeriesTitleUI, value, ref m_colorHighlightSeriesTitle);
      OnPropertyChanged(this, this, 0u, "");
    }
  }
  #endregion

  #region LegendBox_FontShowIcons

  /// <summary>
  /// Show icons.
  /// </summary>
  [System.ComponentModel.Description("Show icons.")]
  public bool ShowIcons
    {
    get { return m_bShowIcons; }
    set
      {
      m_bShowIcons= value;
      OnPropertyChanged(this, this, 0u, "");
      }
    }
  #endregion

  #region LegendBox_AllowMouseResize

  /// <summary>
  /// Allow resize by user interactive device.
  /// </summary>
  [System.ComponentModel.Description("Allow resize by user interactive device.")]
  public bool AllowResize
    {
    get { return m_bAllowMouseResize; }
    set
      {
      m_bAllowMouseResize= value;
      OnPropertyChanged(this, this, 0u, "");
    }
  }
  #endregion

  #region Height

  /// <summary>
  /// Height. Applies when AutoSize is not used.
  /// </summary>
  [System.ComponentModel.Description("Height. Applies when AutoSize is not used.")]
  public int Height
    {
    get { return m_iHeight; }
    // Assigning a height turns AutoSize off and creates the scroll bars the first time. The box
    // then stays manually sized until AutoSize is set back to true.
    set
      {
      m_iHeight= value;
      m_bHeightSet= true;

      if (m_bAutoSize)
        {
        m_bAutoSize= false;
        CreateScrollBars();
        }

      OnPropertyChanged(this, this, 0u, "");
      }
    }
  #endregion

  #region Width

  /// <summary>
  /// Width. Applies when AutoSize is not used.
  /// </summary>
  [System.ComponentModel.Description("Width. Applies when AutoSize is not used.")]
  public int Width
    {
    get { return m_iWidth; }
    // Same as Height: assigning a width turns AutoSize off and creates the scroll bars the first
    // time.
    set
      {
      m_iWidth= value;
      m_bWidthSet= true;

      if (m_bAutoSize)
        {
        m_bAutoSize= false;
        CreateScrollBars();
        }

      OnPropertyChanged(this, this, 0u, "");
      }
    }
  #endregion

  #region AutoSize

  /// <summary>
  /// Automatic sizing based on contents.
  /// </summary>
  [System.ComponentModel.Description("Automatic sizing based on contents.")]
  public bool AutoSize
    {
    get { return m_bAutoSize; }
    set
      {
      // Turning AutoSize off recreates both scroll bars and reduces span layouts the way the
      // Layout setter does. Turning it on frees the bars. Setting false twice builds the bars
      // again from scratch.
      m_bAutoSize= value;

      if (!value)
        {
        CreateScrollBars();

        if (m_layout == LegendBoxLayout.HorizontalRowSpan)
          m_layout= LegendBoxLayout.Horizontal;
        else if (m_layout == LegendBoxLayout.VerticalColumnSpan)
          m_layout= LegendBoxLayout.Vertical;
        }
      else
        DisposeScrollBars();

      OnPropertyChanged(this, this, 0u, "");
      }
    }

  /// <summary>
  /// Each bar is set to null after it is disposed, so the null checks elsewhere treat it as gone.
  /// </summary>
  void DisposeScrollBars()
    {
    if (m_horizontalScrollBar != null)
      {
      m_horizontalScrollBar.Dispose();
      m_horizontalScrollBar= null;
      }
    
    if (m_verticalScrollBar != null)
      {
      m_verticalScrollBar.Dispose();
      m_verticalScrollBar= null;
      }
    }

  internal void CreateScrollBars()
    {
    // Any old bars are disposed first, so repeated calls never leave two sets. Both bars get an
    // 8-pixel thickness, an outer border, flat buttons and a thumb in the border color, 6×6 arrow
    // symbols in the fill gradient color, and a transparent background.
    DisposeScrollBars();
    m_horizontalScrollBar= new HorizontalScrollBar();
    m_horizontalScrollBar.m_size.Height= 8;
    m_horizontalScrollBar.m_border.m_style= BorderType.Outer;
    ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_border.m_color1, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color1UI);
    ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_border.m_color2, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color2UI);
    m_horizontalScrollBar.m_border.m_dWidth= 1;
    m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth= 0;
    m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill= GradientFillPoint.Solid;
    ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD, m_colorBorder, ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
    m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dWidth= 6;
    m_horizontalScrollBar.m_buttonOptions.m_symbol.m_dHeight= 6;
    m_horizontalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill= GradientFillPoint.Solid;
    // Reads m_fill, so it has to run after CreateFill. InitializeLegendBox keeps that order.
    ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1RD, m_fill.m_colorGradient, ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
    m_horizontalScrollBar.m_scrollThumbOptions.m_bAutoSize= false;
    m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth= 0;
    m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill= GradientFillPoint.Solid;
    ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD, m_colorBorder, ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
    m_horizontalScrollBar.m_scrollThumbOptions.m_dHeight= 6;
    m_horizontalScrollBar.m_backgroundFill.m_enumGradientFillType= GradientFill.Solid;
    ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_backgroundFill.m_color, ColorRD.Transparent, ref m_horizontalScrollBar.m_backgroundFill.m_colorUI);
    // With LargeChange at Maximum + 1, the draw methods skip the thumb, because LargeChange >
    // Maximum - Minimum whenever Minimum > -1.
    m_horizontalScrollBar.m_dLargeChange= m_horizontalScrollBar.m_dMaximum + 1;
    m_horizontalScrollBar.SetNewParent(this);

    m_verticalScrollBar= new VerticalScrollBar();
    m_verticalScrollBar.m_size.Width= 8;
    m_verticalScrollBar.m_border.m_style= BorderType.Outer;
    ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_border.m_color1, m_colorBorder, ref m_verticalScrollBar.m_border.m_color1UI);
    ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_border.m_color2, m_colorBorder, ref m_verticalScrollBar.m_border.m_color2UI);
    m_verticalScrollBar.m_border.m_dWidth= 1;
    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth= 0;
    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_enumGradientFill= GradientFillPoint.Solid;
    ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD, m_colorBorder, ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
    m_verticalScrollBar.m_buttonOptions.m_symbol.m_dWidth= 6;
    m_verticalScrollBar.m_buttonOptions.m_symbol.m_dHeight= 6;
    m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumGradientFill= GradientFillPoint.Solid;
    ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1RD, m_fill.m_colorGradient, ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
    m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize= false;
    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth= 0;
    m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_enumGradientFill= GradientFillPoint.Solid;
    ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD, m_colorBorder, ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
    m_verticalScrollBar.m_scrollThumbOptions.m_dHeight= 6;
    m_verticalScrollBar.m_backgroundFill.m_enumGradientFillType= GradientFill.Solid;
    ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_backgroundFill.m_color, ColorRD.Transparent, ref m_verticalScrollBar.m_backgroundFill.m_colorUI);
    m_verticalScrollBar.m_dLargeChange= m_verticalScrollBar.m_dMaximum + 1;
    m_verticalScrollBar.SetNewParent(this);
    }

  /// <summary>This is called every time when scrollbar colors might need to be updated.</summary> 
  internal void UpdateScrollBarColors()
    {
    if (m_horizontalScrollBar != null)
      {
      ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_border.m_color1, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color1UI);
      ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_border.m_color2, m_colorBorder, ref m_horizontalScrollBar.m_border.m_color2UI);
      ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD, m_colorBorder, ref m_horizontalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
      ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1RD, m_fill.m_colorGradient, ref m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
      ChartTools.SetColorAndUpdateColorWPF(ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD, m_colorBorder, ref m_horizontalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
      }
    if (m_verticalScrollBar != null)
      {
      ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_border.m_color1, m_colorBorder, ref m_verticalScrollBar.m_border.m_color1UI);
      ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_border.m_color2, m_colorBorder, ref m_verticalScrollBar.m_border.m_color2UI);
      ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD, m_colorBorder, ref m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1UI);
      ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1RD, m_fill.m_colorGradient, ref m_verticalScrollBar.m_buttonOptions.m_symbol.m_color1UI);
      ChartTools.SetColorAndUpdateColorWPF(ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD, m_colorBorder, ref m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1UI);
      }
    }
  #endregion

  #region LegendBoxScrollBarVisibility

  /// <summary>
  /// Legend box scroll bar visibility setting.
  /// </summary>
  [System.ComponentModel.Description("Legend box scroll bar visibility setting.")]
  public LegendBoxScrollBarVisibility ScrollBarVisibility
    {
    get { return m_scrollBarVisibility; }
    set
      {
      m_scrollBarVisibility= value;
      OnPropertyChanged(this, this, 0u, "");
      }
  }
  #endregion

  #region LegendBox_Checkbox_Size_DPI

  /// <summary>
  /// LegendBox checkbox size in DPI.
  /// </summary>
  [System.ComponentModel.Description("LegendBox checkbox size in DPI.")]
  public int CheckBoxSize
  {
    get { return m_iLegendBoxCheckBoxSizeBase; }
    set
    {
      // Negative sizes are clamped to 0. The stored base size and the working size are always set
      // together.
      if (value < 0)
        m_iCheckBoxSize = m_iLegendBoxCheckBoxSizeBase = 0;
      else
        m_iCheckBoxSize = m_iLegendBoxCheckBoxSizeBase = value;

      OnPropertyChanged(this, this, 16u, "");
    }
  }

  /// <summary>Helper field.</summary>
  [NonSerialized] internal int m_iCheckBoxBorderWidth = 3;

  /// <summary>Helper field.</summary>
  [NonSerialized] internal int m_iIconWidth = 20;

  /// <summary>Helper field.</summary>
  [NonSerialized] internal int m_iIconHeight = 20;

  /// <summary>Helper field.</summary>
  [NonSerialized] internal int m_iCheckBoxSize = 15;
  #endregion
  #endregion

  #region members

  #region constructors

  /// <summary>
  /// LegendBox shows the series names and line/point styles in a box.
  /// </summary>
  public LegendBoxBase(): this(null as IChartNode)
    {
    }

  /// <summary>
  /// LegendBox shows the series names and line/point styles in a box.
  /// </summary>
  public LegendBoxBase(IChartNode owner) : base(owner)
  {
    // The working check box size starts from the base size, 15 by default, before the owned
    // objects are built.
    m_iCheckBoxSize= m_iLegendBoxCheckBoxSizeBase;

    InitializeLegendBox();
  }

  void InitializeLegendBox()
    {
    // Builds the owned objects (fonts, fill, shadow, offset), then the scroll bars only when
    // AutoSize is off, then the WPF copies of the render colors. SetNewParent calls it again
    // whenever m_fill is null, for example after Dispose.
    CreateSeriesTitleFont();
    CreateUnitsFont();
    CreateValueLabelFont();
    CreateFill();
    CreateShadow();
    CreateOffset();

    // Has to follow CreateFill, because CreateScrollBars reads the fill gradient color.
    if (!m_bAutoSize)
      CreateScrollBars();

    m_colorHighlightSeriesTitleUI= global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorHighlightSeriesTitle);
    m_colorBorderUI= global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorBorder);
    m_colorCheckBoxUI= global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorCheckBox);
    m_colorCheckMarkUI= global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorCheckMark);
    m_colorSeriesTitleUI= global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorSeriesTitle);
    m_colorSeriesValueUI= global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorSeriesValue);
    m_colorUnitsUI= global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorUnits);
    }

  #endregion

  #region SetFont

  internal void SetFont(WpfFont font, ref WpfFont fontRef, ref global::ElvaRo.RenderingDefinitions.SharedFont fontData)
    {
    // The old font is disposed only when a different object is assigned, so re-setting the same
    // font keeps it alive. The new font is then reparented, and the SharedFont for rendering is
    // rebuilt from it.
    if (fontRef != null && fontRef != font)
      fontRef.Dispose();

    fontRef = font;

    if (fontRef != null)
      fontRef.SetNewParent(this);

    fontData = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(fontRef);
    }
  #endregion

  #region HasCustomRendering

  internal virtual bool IsCategorized()
    {
    // Returns false here; the method is virtual.
    return false;
    }
  #endregion

  #region Dispose
protected override void Dispose(bool disposing)
{
	// With disposing true, the owned fill, offset, shadow and scroll bars are disposed, and parked
	// routed handlers are taken off an attached chart. The references are cleared in both cases
	// before the base runs.
	if (disposing)
	{
	if (m_fill != null) {
		m_fill.Dispose();
	}
	if (m_offset != null) {
		m_offset.Dispose();
	}
	if (m_shadow != null) {
		m_shadow.Dispose();
	}
	if (m_horizontalScrollBar != null) {
		m_horizontalScrollBar.Dispose();
	}
	if (m_verticalScrollBar != null) {
		m_verticalScrollBar.Dispose();
	}

	if (m_routedEventStore != null)
	{
   		// Parked routed handlers are removed from the chart before the store is disposed, but
   		// only when a chart is attached.
   		if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
   		{
     		m_routedEventStore.RemoveHandlersFrom(m_Chart);
   		}
   		m_routedEventStore.Dispose();
	}
	}
	m_offset= null;
	m_shadow= null;
	m_fill= null;
	m_fontSeriesTitle = null;
	m_fontUnitsText = null;
  m_fontValueText = null;
	m_horizontalScrollBar = null;
	m_verticalScrollBar = null;

	m_routedEventStore = null;
	base.Dispose(disposing);
}
  #endregion

  #region RequestViewUpdate
internal void RequestViewUpdate() {
	// Only a ViewBase parent has legend icon data to free; any other parent, or none, is ignored.
	if (m_Parent is ViewBase)
		(m_Parent as ViewBase).FreeAllLegendBoxIconData();
}

  #endregion

  #region FreeDrawData

  /// <summary>
  /// Free drawing data.
  /// </summary>
  internal virtual void FreeDrawData()
    {
    // Disposes the fill but keeps the reference, so the same Fill object stays assigned.
    if (m_fill != null)
      m_fill.Dispose();
    }
  #endregion

  #region SetOffset
void SetOffset(PointIntXY offset) {
	// Passing the current instance returns early so it is not disposed. Otherwise the old point is
	// disposed and the new one adopted, and null falls back to CreateOffset, which then finds
	// nothing left to dispose.
	if (m_offset == offset)
		return;

	if (m_offset != null) {
		m_offset.Dispose();
	}

	m_offset = offset;

    if (m_offset != null)
	{
		m_offset.SetNewParent(this);
		return;
	}

	CreateOffset();
}

  #endregion

  #region SetFill
void SetFill(Fill fill) {
	// Same pattern as SetOffset: the same instance returns early, the old fill is disposed, and
	// null falls back to the default fill.
	if (fill == m_fill)
		return;

	if (m_fill != null)
		m_fill.Dispose();

	m_fill= fill;

  
  if (m_fill != null)
		{
		m_fill.SetNewParent(this);
		return;
		}

	CreateFill();
}

  #endregion

  #region SetShadow
void SetShadow(Shadow shadow) {
	// Stores the new shadow and reparents it to this box. Null produces a default shadow through
	// CreateShadow, which disposes nothing because the field is already null.
	m_shadow= shadow;

    if (m_shadow != null)
	{
		m_shadow.SetNewParent(this);
		return;
	}

	CreateShadow();
}
  #endregion


  #region SetProperCursor

  /// <summary>This method sets the Cursor which belongs to the object depending on current interactive state of the object.</summary>
  public override void SetProperCursor()
    {
    // With no border grabbed, the base cursor logic applies. With one grabbed, the hover, resize,
    // selecting, release and selected states show a resize cursor that matches the edge; any other
    // state gets the default cursor.
    if (m_resizeBorder == ResizeBorder.None)
      base.SetProperCursor();
    else
      {
      if (m_interactionState == InteractionState.IdleOver || m_interactionState == InteractionState.Resize
        || m_interactionState == InteractionState.Selecting || m_interactionState == InteractionState.Release
        || m_interactionState == InteractionState.Selected)
        {
        switch (m_resizeBorder)
          {
          // Diagonals pair up: TopLeft and BottomRight use SizeNWSE, TopRight and BottomLeft use
          // SizeNESW, top and bottom use SizeNS, and left and right use SizeWE.
          case ResizeBorder.TopLeft:
            SetChartCursor(MouseCursors.SizeNWSE);
            break;

          case ResizeBorder.Top:
            SetChartCursor(MouseCursors.SizeNS);
            break;

          case ResizeBorder.TopRight:
            SetChartCursor(MouseCursors.SizeNESW);
            break;

          case ResizeBorder.Left:
            SetChartCursor(MouseCursors.SizeWE);
            break;

          case ResizeBorder.Right:
            SetChartCursor(MouseCursors.SizeWE);
            break;

          case ResizeBorder.BottomLeft:
            SetChartCursor(MouseCursors.SizeNESW);
            break;

          case ResizeBorder.Bottom:
            SetChartCursor(MouseCursors.SizeNS);
            break;

          case ResizeBorder.BottomRight:
            SetChartCursor(MouseCursors.SizeNWSE);
            break;

          default:
            break;
          }
        }
      else
        {
        SetChartCursor(MouseCursors.Default);
        }
      }
    }
  #endregion

  #region RaiseCheckBoxStateChanged
internal bool RaiseCheckBoxStateChanged() {
	// Takes the checked state from whichever entry the check box hit test stored. For XY, 3D and
	// polar series and for sectors it is the visibility flag; for a pie slice it is the explode
	// flag. Null or any other type reports false.
	bool   isChecked= false;

	if (m_seriesVisibleStateChanged is SeriesBaseXY)
		isChecked= (m_seriesVisibleStateChanged as SeriesBaseXY).m_bVisible;
	else if (m_seriesVisibleStateChanged is SeriesBase3D)
		isChecked= (m_seriesVisibleStateChanged as SeriesBase3D).m_bVisible;
	else if (m_seriesVisibleStateChanged is SeriesBasePolar)
		isChecked= (m_seriesVisibleStateChanged as SeriesBasePolar).m_bVisible;
	else if (m_seriesVisibleStateChanged is Sector)
		isChecked= (m_seriesVisibleStateChanged as Sector).m_bVisible;
	else if (m_seriesVisibleStateChanged is PieSlice)
		isChecked= (m_seriesVisibleStateChanged as PieSlice).m_bExplode;

	var   s= new CheckBoxStateChangedEventArgs();
	s.IsChecked= isChecked;
	s.Series= m_seriesVisibleStateChanged as UserInteractiveObject;

	// Expects an attached chart. The chart raises the event with this box as sender, and its
	// return value is passed back.
	return m_Chart.RaiseChartEvent(m_checkBoxStateChanged, this, s);
}
  #endregion

  #region RaiseSeriesTitleEvent
internal bool RaiseSeriesTitleEvent(UserInteractiveDeviceEventType eventType, UserInteractiveDeviceEventArgs args) {
	// Wheel and move events are not forwarded and return false. Down, click, up and double-click
	// each raise their own routed event on the chart and return true; any other type returns
	// false.
	if (eventType == UserInteractiveDeviceEventType.WheelScrolled || eventType == UserInteractiveDeviceEventType.Moved)
		return false;

	m_userInteractiveDeviceEventArgs = args;
	var e= new SeriesTitleUserActionEventArgs();
	e.UserEventArguments= m_userInteractiveDeviceEventArgs;
	// The title's owner comes from the title hit test. The "as" cast leaves it null for entries
	// that are not UserInteractiveObject.
	e.Series= m_seriesTitleMouseStateChanged as UserInteractiveObject;

	if (eventType == UserInteractiveDeviceEventType.ButtonDown)
	{
		var   downArgs= new System.Windows.RoutedEventArgs(SeriesTitleMouseDownEvent);
		// Handlers receive the payload through the routed args' Source rather than through a
		// derived args type.
		downArgs.Source= e;

		m_Chart.RaiseEvent(downArgs);
		// The event counts as handled if either the routed args or the device args were marked
		// handled. The same rule holds in each branch below.
		m_bMouseEventHandled= downArgs.Handled || e.UserEventArguments.Handled;
		return true;
	}

	if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
	{
		var   clickArgs= new System.Windows.RoutedEventArgs(SeriesTitleMouseClickEvent);
		clickArgs.Source= e;

		m_Chart.RaiseEvent(clickArgs);
		m_bMouseEventHandled= clickArgs.Handled || e.UserEventArguments.Handled;
		return true;
	}

	if (eventType == UserInteractiveDeviceEventType.ButtonUp)
	{
		var   upArgs= new System.Windows.RoutedEventArgs(SeriesTitleMouseUpEvent);
		upArgs.Source= e;

		m_Chart.RaiseEvent(upArgs);
		m_bMouseEventHandled= upArgs.Handled || e.UserEventArguments.Handled;
		return true;
	}

	if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
	{
		var   doubleClickArgs= new System.Windows.RoutedEventArgs(SeriesTitleMouseDoubleClickEvent);
		doubleClickArgs.Source= e;

		m_Chart.RaiseEvent(doubleClickArgs);
		m_bMouseEventHandled= doubleClickArgs.Handled || e.UserEventArguments.Handled;
		return true;
	}

	return false;
}

  #endregion

  #region IsPositionOver

  /// <summary>Returns a value indicating whether given position is over the object.</summary>
  public override bool IsPositionOver(int x, int y, bool useDIP = false)
    {
    // DIP input is converted to pixels first. The test uses the last calculated box rect widened
    // by the system resize margins on every side. For example, with X=100, width 200 and a 4-pixel
    // margin, any x from 96 to 304 counts.
    if (useDIP)
      UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
    return x >= m_rectLegendBox.X - OutsidePixelMarginHorizontal && x <= m_rectLegendBox.Right + OutsidePixelMarginHorizontal && y >= m_rectLegendBox.Y - OutsidePixelMarginVertical && y <= m_rectLegendBox.Bottom + OutsidePixelMarginVertical;
    }
  #endregion

  #region SetItemDragStartPosition
  /// <summary>Stores initial values required on drag operation.</summary>
  protected override void SetItemDragStartPosition()
    {
    // A drag starts from the box's current top-left corner with no accumulated offset.
    m_itemDragStartX= (int) m_rectLegendBox.Location.X;
    m_itemDragStartY= (int) m_rectLegendBox.Location.Y;

    m_itemDragOffsetX= 0;
    m_itemDragOffsetY= 0;
    }
  #endregion

  #region SetItemDragPosition
  /// <summary>Sets value for the object drag operation.</summary>
  protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
    {
    // x and y serve only as the fallback for the stored point. In an XY view the box corner is
    // converted to axis values through the assigned axes, or the view's first X and Y axes. In a
    // polar view the pointer is converted to polar coordinates with the first polar axis by
    // default. The result goes into rbkqc.
    double   dX= x,
            dY= y;
    // Marks a drag in progress; OnPropertyChanged then copies the offset into the stored position.
    m_bDraggedByUser= true;

    if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
      {
      var   axX= m_axisX;
      var   axY= m_axisY;

      if (m_Chart.m_chartType == (int) ActiveView.ViewXY)
        {
        var view= m_Chart.m_viewXY;

        if (axX == null)
          axX= (view.m_listXAxes != null) ? view.m_listXAxes[0] : null;

        if (axY == null)
          axY= (view.m_listYAxes != null) ? view.m_listYAxes[0] : null;
        }
      else if (m_Chart.m_chartType == ActiveView.ViewPolar)
        {
        var axPolar= m_axisPolar;

        if (axPolar == null)
          axPolar= m_Chart.m_viewPolar.m_listAxesPolar[0];

        // Uses half of the largest grid diameter as the radius for the conversion.
        axPolar.ToPolarCoord(x, y, axPolar.m_dGridDiameterMax / 2, out dX, out dY, false);
        }

      // When both axes are known, the values converted from the box corner replace whatever dX and
      // dY held, including a polar conversion made above.
      if (axX != null && axY != null)
        {
        axX.CoordToValue((int) m_rectLegendBox.X, out dX, false, true);
        axY.CoordToValue((int) m_rectLegendBox.Y, out dY, true);
        }
      }

    rbkqc= new PointDouble2D(dX, dY);

    // The pixel position follows the box rect as it currently stands, not the pointer arguments.
    m_iPositionX= (int)m_rectLegendBox.X;
    m_iPositionY= (int)m_rectLegendBox.Y;
    }

  #endregion

  #region SetRenderedRect
internal void SetRenderedRect(int x, int y, int width, int height) {
	// Stores the rect that GetRenderedRect returns.
	m_renderedRect.X= x;
	m_renderedRect.Y= y;
	m_renderedRect.Width= width;
	m_renderedRect.Height= height;
}
  #endregion

  #region GetRenderedRect

  /// <summary>
  /// Gets the rendered rect of the legend box in device independent pixels.
  /// </summary>
  public RectangleXY GetRenderedRect()
    {
    return m_renderedRect;
    }
  #endregion

  #region OnDeserialized

  /// <summary>
  /// Transient fields are rebuilt after deserialization: fonts from their serialized references,
  /// render colors from the UI colors, and sizes from their defaults. The working checkbox size
  /// is taken from the saved base size.
  /// </summary>
  [System.Runtime.Serialization.OnDeserialized]
private void OnLegendBoxDeserialized(System.Runtime.Serialization.StreamingContext context) {

	m_fontSeriesTitle  = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontSeriesTitleRef);
	m_fontValueText    = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontValueTextRef);
	m_fontUnitsText  = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontUnitsTextRef);

  m_resizeBorder= LegendBoxBase.ResizeBorder.None;
	m_iIconWidth= 20;
  m_iIconHeight= 20;
	m_iCheckBoxBorderWidth= 3;
	// Copying from the base keeps the working size equal to the saved CheckBoxSize.
	m_iCheckBoxSize = m_iLegendBoxCheckBoxSizeBase;
  m_rectLegendBox= new RectangleRD();
  // Handlers that waited in the old store are not saved; the event accessors and Dispose need a
  // live, empty store.
  m_routedEventStore = new LegendBoxRoutedEventStore();

  m_colorHighlightSeriesTitle= m_colorHighlightSeriesTitleUI.ToColorRD();
  m_colorBorder = m_colorBorderUI.ToColorRD();
  m_colorCheckBox = m_colorCheckBoxUI.ToColorRD();
  m_colorCheckMark = m_colorCheckMarkUI.ToColorRD();
  m_colorSeriesTitle = m_colorSeriesTitleUI.ToColorRD();
  m_colorSeriesValue = m_colorSeriesValueUI.ToColorRD();
  m_colorUnits = m_colorUnitsUI.ToColorRD();
}
  #endregion

  internal override bool SetNewParent(IChartNodeInt owner)
    {
    // When the owning chart changes to a non-null one, every parked routed handler is added to it.
    // Dispose later calls RemoveHandlersFrom on the same store.
    var prevChart= m_Chart;
      bool h= base.SetNewParent(owner);

    if (prevChart != m_Chart)
    {
		if (m_Chart != null)
		{
			m_routedEventStore.AddHandlersTo(m_Chart);
		}
    }

		// A box without a fill is fully re-initialized and reports a change. Otherwise the fill,
		// shadow, offset and any scroll bars are reparented to this box, and their results are
		// OR-ed into the return value.
		if (m_fill == null)
		{
			InitializeLegendBox();
			h= true;
		}
		else
			h|= m_fill.SetNewParent(this);

		if (m_shadow != null)
			h|= m_shadow.SetNewParent(this);
		if (m_offset != null)
			h|= m_offset.SetNewParent(this);

		if (m_horizontalScrollBar != null)
			h|= m_horizontalScrollBar.SetNewParent(this);
		if (m_verticalScrollBar != null)
			h|= m_verticalScrollBar.SetNewParent(this);
	return h;
  }

  // call inherited method
  internal override void OnPropertyChanged(object sender, object e, uint code, string text = null) {

    // Only with a parent: while AutoSize is off, the scroll bar colors are re-synced when the fill
    // gradient or border color differs from the horizontal bar's, which covers BorderColor and
    // Fill changes. After that the base always runs, with this box as sender whatever sender was
    // passed.
    if (m_Parent != null)
      {
				if (!m_bAutoSize)
				{
					if (m_fill.m_colorGradient != m_horizontalScrollBar.m_buttonOptions.m_symbol.m_color1RD
					  || m_colorBorder != m_horizontalScrollBar.m_border.m_color1)
						UpdateScrollBarColors();
				}

    // SetItemDragPosition sets this flag, and nothing here clears it, so every later notification
    // copies the offset into the position again.
    if (m_bDraggedByUser)
      {
      m_iPositionX = m_offset.X;
      m_iPositionY = m_offset.Y;
      }
    }

  base.OnPropertyChanged(this, e, code, text);
  }

  #region IsOverHorizontalScrollBar
internal bool IsOverHorizontalScrollBar(int x, int y) {
	// Tests the strip along the inside of the bottom border, as wide as the bar's last drawn width
	// and as tall as its thickness. For example, a box at (10,20) sized 200×100 with border 1 and
	// a bar 180 wide and 8 high accepts x from 11 to 191 and y from 111 to 119.
	if (m_horizontalScrollBar != null && x >= (m_rectLegendBox.X + m_iBorderWidth) 
		&& x <= (m_rectLegendBox.X + m_iBorderWidth + m_horizontalScrollBar.m_size.Width) 
		&& y >= (m_rectLegendBox.Y + m_rectLegendBox.Height - m_iBorderWidth - m_horizontalScrollBar.m_size.Height) 
		&& y <= (m_rectLegendBox.Y + m_rectLegendBox.Height - m_iBorderWidth))
		return true;

	return false;
}
  #endregion

  #region InteractiveDeviceStateChanged
  internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus context, bool flag1, bool flag2, bool flag3) {

    bool	changed	= false;
    // In hover, selecting, release and selected states this only finds which border the pointer is
    // on and records the starting point. In Resize it applies the pointer movement to the box. In
    // any other state the grab is dropped.
    if (m_interactionState == InteractionState.IdleOver || m_interactionState == InteractionState.Selecting
      || m_interactionState == InteractionState.Release || m_interactionState == InteractionState.Selected)
    {
    	ResizeBorder	border = ResizeBorder.None;

		// With AllowResize false or a zero border the hit test is skipped, and the border stays
		// None.
		if (m_bAllowMouseResize && m_iBorderWidth > 0)
		{

			int	mouseX, mouseY;

			// Without a chart the pointer is treated as being at (0,0).
			if (m_Chart != null)
			{
			    var mousePosition = m_Chart.rjped;
				mouseX= (int) mousePosition.X;
				mouseY= (int) mousePosition.Y;
			}
			else
			{
				mouseX= 0;
				mouseY= 0;
			}

			// Bar sizes come from the last draw and are 0 when there are no bars.
			int	hScrollHeight= (int)(m_horizontalScrollBar != null ? m_horizontalScrollBar.m_scrollBarBounds.Height : 0);
			int	vScrollWidth= (int)(m_verticalScrollBar != null ? m_verticalScrollBar.m_scrollBarBounds.Width : 0);

			// The bottom-right zone reaches inward by the scroll bar thickness plus the border, so
			// the square between the two bars counts as the corner. For example, with Right=300, a
			// vertical bar 8 wide, border 1 and margin 4, x from 291 to 304 qualifies.
			if (m_rectLegendBox.Right - vScrollWidth - m_iBorderWidth <= mouseX
			  && mouseX <= m_rectLegendBox.Right + OutsidePixelMarginHorizontal
			  && m_rectLegendBox.Bottom - hScrollHeight - m_iBorderWidth <= mouseY 
			  && mouseY <= m_rectLegendBox.Bottom + OutsidePixelMarginVertical)
				border= ResizeBorder.BottomRight;
			else if (m_rectLegendBox.X - OutsidePixelMarginHorizontal <= mouseX && mouseX <= m_rectLegendBox.X + m_iBorderWidth)
				border= ResizeBorder.Left;
			else if (m_rectLegendBox.Right - m_iBorderWidth <= mouseX && mouseX <= m_rectLegendBox.Right + OutsidePixelMarginHorizontal)
				border= ResizeBorder.Right;


			// Left or Right found so far combine with a top or bottom band into a corner, and a
			// top or bottom band alone gives Top or Bottom. The bottom band can also yield
			// BottomRight through the narrower right edge.
			if (border != ResizeBorder.BottomRight)
				{
				if (m_rectLegendBox.Y - OutsidePixelMarginVertical <= mouseY && mouseY <= m_rectLegendBox.Y + m_iBorderWidth)
				{
					if (border == ResizeBorder.Left)
						border= ResizeBorder.TopLeft;
					else if (border == ResizeBorder.Right)
						border= ResizeBorder.TopRight;
					else
						border= ResizeBorder.Top;
				}
				else if (m_rectLegendBox.Bottom - m_iBorderWidth <= mouseY && mouseY <= m_rectLegendBox.Bottom + OutsidePixelMarginVertical)
				{
					if (border == ResizeBorder.Left)
						border= ResizeBorder.BottomLeft;
					else if (border == ResizeBorder.Right)
						border= ResizeBorder.BottomRight;
					else
						border= ResizeBorder.Bottom;
				}
				}

			// The grab point is recorded so the first Resize step measures its delta from here.
			if (border != ResizeBorder.None)
			{
				m_iResizeLastX= mouseX;
				m_iResizeLastY= mouseY;
			}
    	}

    	// Assigned even when None, which releases a previous grab once the pointer leaves the
    	// border.
    	m_resizeBorder = border;
    }
    else if (m_interactionState == InteractionState.Resize)
    {
    	int	mouseX;
    	int	mouseY;

			    // Reads m_Chart without a check, so a chart is required in the Resize state.
			    var mousePosition = m_Chart.rjped;
				mouseX = (int) mousePosition.X ;
				mouseY = (int) mousePosition.Y;
			int	deltaX= mouseX - m_iResizeLastX;
			int	deltaY= mouseY - m_iResizeLastY;

   		// Left and top edges move the position by the delta and shrink the size by the same
   		// amount, so the opposite edge stays in place; right and bottom edges change only the
   		// size. For example, dragging Left from x=100 to 90 gives a delta of -10: position X drops
   		// by 10 and width grows by 10.
   		if (m_resizeBorder == ResizeBorder.Left)
		{
			m_iPositionX+= deltaX;
			m_iWidth-= deltaX;
		}
   		else if (m_resizeBorder == ResizeBorder.Right)
			m_iWidth+= deltaX;
	   	else if (m_resizeBorder == ResizeBorder.Top)
		{
			m_iHeight-= deltaY;
			m_iPositionY+= deltaY;
		}
   		else if (m_resizeBorder == ResizeBorder.Bottom)
			m_iHeight+= deltaY;
	   	else if (m_resizeBorder == ResizeBorder.TopLeft)
		{
			m_iHeight-= deltaY;
			m_iPositionX+= deltaX;
			m_iPositionY+= deltaY;
			m_iWidth-= deltaX;
		}
   	else if (m_resizeBorder == ResizeBorder.TopRight)
		{
			m_iHeight-= deltaY;
			m_iPositionY+= deltaY;
			m_iWidth+= deltaX;
		}
	   	else if (m_resizeBorder == ResizeBorder.BottomLeft)
		{
			m_iHeight+= deltaY;
			m_iPositionX+= deltaX;
			m_iWidth-= deltaX;
		}
   		else if (m_resizeBorder == ResizeBorder.BottomRight)
		{
			m_iHeight+= deltaY;
			m_iWidth+= deltaX;
		}

   		// Moving the reference point to the current pointer makes the next step apply only new
   		// movement.
   		m_iResizeLastX= mouseX;
   		m_iResizeLastY= mouseY;

    // Marks a change and frees the view's legend icon data through RequestViewUpdate.
    changed = true;
	  RequestViewUpdate();
    }
    else
    {
      // A drag counts as a change; other states only drop the grab.
      if (m_interactionState== InteractionState.Drag) changed = true;
   	  m_resizeBorder = ResizeBorder.None;
    }

    // After a resize or drag, Dispose is called on each existing scroll bar. The draw methods also
    // call it before laying the bars out.
    if (m_horizontalScrollBar != null)
      {
      if (changed)
        m_horizontalScrollBar.Dispose();
      }
    if (m_verticalScrollBar != null)
      {
      if (changed)
        m_verticalScrollBar.Dispose();
      }

    // Passes whether a resize border is grabbed in place of the caller's third flag.
    return base.InteractiveDeviceStateChanged(args, eventType, context, flag1, flag2, m_resizeBorder!= ResizeBorder.None);
  }
  #endregion

  #region OnSeriesTitleStateUpdateEnabled

  /// <summary>
  /// This property returns whether the series title state update is enabled.
  /// </summary>
  protected internal virtual bool LegendBoxTitleStateUpdateEnabled()
    {
    // True only when highlighting is on and the box is being hovered or is selected, so titles are
    // not updated while it is resized or dragged.
    return m_bHighlightSeriesWhenMouseOverTitle && (m_interactionState== InteractionState.IdleOver || m_interactionState== InteractionState.Selected);
    }
  #endregion

  #region ToString

  /// <summary>
  /// Returns text representation of the object.
  /// </summary>
  public override string ToString()
    {
    return "";
    }
  #endregion

  #region PositionPropertyChangedCallback
  // The Position callback that LegendBox3DBase registers; its skip flag is LegendBox3DBase.m_setPosIgnoreCache, and
  // the chart is invalidated through ChartNode.SetProperty(0, null).
  internal static void PositionPropertyChangedCallback(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
    {
    LegendBoxBase box = (LegendBoxBase)d;
    if (box is global::ElvaRo.WPF.Charting.Views.View3D.LegendBox3DBase && ((global::ElvaRo.WPF.Charting.Views.View3D.LegendBox3DBase)box).m_setPosIgnoreCache)
      return;
    // The new value goes through Int32 to the enum, so any integral boxed value is accepted. An
    // unchanged position returns before the chart is invalidated.
    LegendBoxPosition position = (LegendBoxPosition)Enum.ToObject(typeof(LegendBoxPosition), Convert.ToInt32(e.NewValue));
    if (box.m_position == position)
      return;
    box.m_position = position;
    box.SetProperty(0, null);
    }
  #endregion

  #region SetPositionValue

  internal virtual void SetPositionValue(LegendBoxPosition position)
    {
    // Stores the position without notifying or invalidating, unlike
    // PositionPropertyChangedCallback.
    m_position = position;
    }
  #endregion

  #region DrawHorizontalScrollBar
  internal void DrawHorizontalScrollBar(IRenderingEngine renderEngine)
    {
    // Lays out the horizontal bar along the inside of the bottom border and draws it. Without a
    // bar nothing happens, and with visibility None or Vertical the method stops after the Dispose
    // call. Cached button, arrow and thumb draw data are built only where null, then the
    // background, buttons, arrows and thumb are drawn in that order.
    if (m_horizontalScrollBar == null)
      return;

    m_horizontalScrollBar.Dispose();

    if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None || m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
      return;

    var hsb= m_horizontalScrollBar;
    int x, y,
      width, height,
      offsetX= 0,
      offsetY= 0,
      bX,
      length= 0,
      bY1= 0,
      thX= 0;

    // x and y place the bar inside both the box border and the bar's own border. For example, a
    // box at (10,20) sized 200×100 with both borders 1 and height 8 gives x=12 and
    // y=20+100-1-8-1=110.
    x= (int)(m_rectLegendBox.X + m_iBorderWidth + (int)m_horizontalScrollBar.m_border.m_dWidth);
    y= (int)(m_rectLegendBox.Y + m_rectLegendBox.Height - m_iBorderWidth - (int)m_horizontalScrollBar.m_size.m_dHeight - (int)m_horizontalScrollBar.m_border.m_dWidth);
    height= (int)m_horizontalScrollBar.m_size.m_dHeight;
    // Alone, the bar spans the inner width. With both bars it also leaves its own thickness free
    // for the vertical bar, plus two more border widths. For example, width 200 with borders of 1
    // gives 196 alone and 186 with both.
    if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
      width= (int)(m_rectLegendBox.Width - m_iBorderWidth * 2 - (int)m_horizontalScrollBar.m_border.m_dWidth * 2);
    else
      width= (int)(m_rectLegendBox.Width - m_iBorderWidth * 2 - m_horizontalScrollBar.m_size.Height - (int)m_horizontalScrollBar.m_border.m_dWidth * 4);

    // scroll thumb
    bool drawThumb= true;

    // scrollbar buttons

    int iButtonW= 0, iButtonH= 0;
    int yButton= y;

    // Buttons take their configured size centred vertically in the bar. With button AutoSize they
    // become a square of the bar height aligned to its top.
    iButtonW= (int)hsb.m_buttonOptions.m_dWidth;
    iButtonH= (int)hsb.m_buttonOptions.m_dHeight;
    yButton= y + (height - iButtonH) / 2;

    if (hsb.m_buttonOptions.m_bAutoSize)
      {
      iButtonW= height;
      iButtonH= iButtonW;
      yButton= y;
      }

    // The button shape is inset by its border width on each side.
    hsb.m_buttonOptions.m_buttonShape.m_dWidth= iButtonW - 2 * hsb.m_buttonOptions.m_buttonShape.m_dBorderWidth;
    hsb.m_buttonOptions.m_buttonShape.m_dHeight= iButtonH - 2 * hsb.m_buttonOptions.m_buttonShape.m_dBorderWidth;

    // thX is the track length between the two buttons.
    thX= width - (iButtonW * 2);


    // scrollThumb
    if (hsb.m_dLargeChange > hsb.m_dMaximum- hsb.m_dMinimum)
      drawThumb= false;  // don't show thumb
    else
      {
      // The thumb length is in proportion to LargeChange over the range, at least 10, and its
      // offset is clamped so it stays in the track. For example, track 150, range 0..100,
      // LargeChange 20: length (20×150/100+0.5) truncates to 30, and value 90 gives 135, clamped
      // to 120.
      bX= (int) (hsb.m_dLargeChange * thX / (hsb.m_dMaximum- hsb.m_dMinimum) + 0.5);

      if (bX < 1) bX= 1;

      length= bX;

      if (length< 10) length= 10;

      int tickThick= (int)hsb.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
      int x2= (int) ( (hsb.m_dValue - hsb.m_dMinimum) * thX / (hsb.m_dMaximum- hsb.m_dMinimum));

      if (x2 > thX - length)
        x2= thX - length;

      // offsetX is the thumb's left edge in chart pixels, just past the first button.
      offsetX= x + iButtonW+ x2;

      bY1= (int)hsb.m_scrollThumbOptions.m_dHeight;

      if (hsb.m_scrollThumbOptions.m_bAutoSize)
        bY1= height;

      hsb.m_scrollThumbOptions.m_buttonShape.m_dWidth= length - 2 * tickThick;
      hsb.m_scrollThumbOptions.m_buttonShape.m_dHeight= bY1 - 2 * tickThick;
      offsetY= y + (height - bY1) / 2;
      }


    // Kept for the border hit test in InteractiveDeviceStateChanged, which reads its height.
    hsb.m_scrollBarBounds= new RectangleRD(x, y, width, height);

    if (hsb.m_upButtonGeometry == null || hsb.m_downButtonGeometry == null)
    {
      //---------------- draw scroll button 1,2
      ColorRD color1= hsb.m_buttonOptions.m_buttonShape.m_color1RD;
      ColorRD color2= hsb.m_buttonOptions.m_buttonShape.m_color2RD;

      // A pressed up button is drawn with its two colors swapped. The colors are restored as soon
      // as its draw data is built, so the swap never persists.
      if (hsb.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked && hsb.m_buttonState == ScrollBarBase.ScrollBarButtonState.upButton)
      {
        hsb.m_buttonOptions.m_buttonShape.m_color1RD = color2;
        hsb.m_buttonOptions.m_buttonShape.m_color2RD = color1;
      }

      renderEngine.MakeShapeListDrawData(ref hsb.m_upButtonGeometry, 
        (new PointFloat[] { new PointFloat(x + iButtonW / 2.0f, yButton + iButtonH / 2.0f) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(hsb.m_buttonOptions.m_buttonShape), 
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());

      hsb.m_buttonOptions.m_buttonShape.m_color1RD = color1;
      hsb.m_buttonOptions.m_buttonShape.m_color2RD = color2;

	  // Same swap and restore for a pressed down button.
	  if (hsb.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked && hsb.m_buttonState == ScrollBarBase.ScrollBarButtonState.downButton)
      {
        hsb.m_buttonOptions.m_buttonShape.m_color1RD = color2;
        hsb.m_buttonOptions.m_buttonShape.m_color2RD = color1;
      }

      renderEngine.MakeShapeListDrawData(ref hsb.m_downButtonGeometry,
        (new PointFloat[] { new PointFloat(x + width - iButtonW / 2.0f, yButton + iButtonH / 2.0f) }).ToRenderingType(),
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(hsb.m_buttonOptions.m_buttonShape),
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());

      hsb.m_buttonOptions.m_buttonShape.m_color1RD = color1;
      hsb.m_buttonOptions.m_buttonShape.m_color2RD = color2;
    }

    if (hsb.m_upArrowGeometry == null || hsb.m_downArrowGeometry == null)
      {
      //-------------- draw marker 1,2
      float bt= (float)hsb.m_buttonOptions.m_symbol.m_dAngle;
      // The arrow symbol is turned 180 degrees for the first button and set back right after its
      // draw data is built.
      hsb.m_buttonOptions.m_symbol.m_dAngle+= 180;
      int o= 0, q= 0;

      // A clicked button's arrow is drawn one pixel down and to the right.
      if (hsb.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked)
        {
        o= 1;
        q= 1;
        }

      if (hsb.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
        {
        // A bitmap symbol gets a texture when it has none yet or the old one was disposed.
        if (hsb.m_buttonOptions.m_symbol.m_iBitmapResourceIndex < 0 || renderEngine.IsTextureDisposed(hsb.m_buttonOptions.m_symbol.m_iBitmapResourceIndex))
            hsb.m_buttonOptions.m_symbol.m_iBitmapResourceIndex = renderEngine.CreateTexture(hsb.m_buttonOptions.m_symbol.m_renderingBitmap, hsb.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
        }

      renderEngine.MakeShapeListDrawData(ref hsb.m_upArrowGeometry,
        (new PointFloat[] { new PointFloat(x + iButtonW / 2.0f + o, yButton + iButtonH / 2.0f + q) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(hsb.m_buttonOptions.m_symbol), 
        false, 
        false,
        null,
        PointColoringTarget.Off.ToRenderingType());

      hsb.m_buttonOptions.m_symbol.m_dAngle = bt;
      o = 0;
      q = 0;

	  if (hsb.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked)
        {
        o= 1;
        q= 1;
        }

      renderEngine.MakeShapeListDrawData(ref hsb.m_downArrowGeometry,
        (new PointFloat[] { new PointFloat(x + width - iButtonW / 2.0f + o, yButton + iButtonH / 2.0f + q) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(hsb.m_buttonOptions.m_symbol), 
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());
      }

    // thumb
    if (hsb.m_thumbGeometry == null)
    {
      ColorRD color1= hsb.m_scrollThumbOptions.m_buttonShape.m_color1RD;
      ColorRD color2= hsb.m_scrollThumbOptions.m_buttonShape.m_color2RD;
      // The thumb shows its pressed colors while it is being dragged or while the scroll box is
      // being selected.
      bool h= hsb.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged || (hsb.m_interactionState == InteractionState.Selecting && hsb.m_buttonState == ScrollBarBase.ScrollBarButtonState.scrollBox);

      if (h)
        {
        hsb.m_scrollThumbOptions.m_buttonShape.m_color1RD= color2;
        hsb.m_scrollThumbOptions.m_buttonShape.m_color2RD= color1;
        }

      renderEngine.MakeShapeListDrawData(ref hsb.m_thumbGeometry, 
        (new PointFloat[] { new PointFloat(offsetX + length / 2, offsetY + bY1 / 2) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(hsb.m_scrollThumbOptions.m_buttonShape),
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());

      if (h)
        {
        hsb.m_scrollThumbOptions.m_buttonShape.m_color1RD= color1;
        hsb.m_scrollThumbOptions.m_buttonShape.m_color2RD= color2;
        }
      }

    // background
    var   rotationOrigin= new PointFloat(.5f, .5f);
    var   rect = new RectangleRD(x, y, width, height);

    // The background and the bar border are filled through the chart before the buttons, so the
    // buttons draw over them.
    m_Chart.FillShape(rect, rotationOrigin, hsb.m_backgroundFill, false,
        RectangleRD.Empty, 0, hsb.m_border.m_style, (float)hsb.m_border.m_dWidth, hsb.m_border.m_color1, hsb.m_border.m_color2, false);

    // Antialiasing is turned on for oval buttons, always for the arrows, and for the thumb only
    // when it is oval. It ends switched off.
    bool ovalButtons = false;

    if (hsb.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
      {
      ovalButtons= true;
      }

    // disable marker sorting
    if (ovalButtons)
      renderEngine.EnableAntiAlias(true);
    renderEngine.DrawWithDrawData(hsb.m_upButtonGeometry);
    renderEngine.DrawWithDrawData(hsb.m_downButtonGeometry);
    if (!ovalButtons)
      renderEngine.EnableAntiAlias(true);
    renderEngine.DrawWithDrawData(hsb.m_upArrowGeometry);
    renderEngine.DrawWithDrawData(hsb.m_downArrowGeometry);
    renderEngine.EnableAntiAlias(false);

    // The thumb is drawn only when LargeChange fits within the range.
    if (drawThumb)
      {
      if (hsb.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
        {
        renderEngine.EnableAntiAlias(true);
        }

      renderEngine.DrawWithDrawData(hsb.m_thumbGeometry);

      if (hsb.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
        {
        renderEngine.EnableAntiAlias(false);
        }
      }

    // The final width is stored for IsOverHorizontalScrollBar and the next layout.
    m_horizontalScrollBar.m_size.Width= width;
    }
  #endregion

  #region DrawVerticalScrollBar
  internal void DrawVerticalScrollBar(IRenderingEngine renderEngine)
    {
    // Mirrors DrawHorizontalScrollBar along the inside of the right border, and also draws a focus
    // border while the bar has keyboard focus. The final height goes into m_size.Height.
    if (m_verticalScrollBar == null)
      return;

    m_verticalScrollBar.Dispose();

    if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.None || m_scrollBarVisibility == LegendBoxScrollBarVisibility.Horizontal)
      return;

    int x, y,
        width, height;

    // For example, a box at (10,20) sized 200×100 with both borders 1 and width 8 gives
    // x=10+200-1-8-1=200 and y=22.
    x= (int) (m_rectLegendBox.X + m_rectLegendBox.Width - m_iBorderWidth - m_verticalScrollBar.m_size.m_dWidth - (int) m_verticalScrollBar.m_border.m_dWidth);
    y= (int)(m_rectLegendBox.Y + m_iBorderWidth + (int)m_verticalScrollBar.m_border.m_dWidth);
    width= (int)m_verticalScrollBar.m_size.m_dWidth;
    // Alone, the bar spans the inner height. With both bars it leaves the horizontal bar's
    // thickness free, plus two more border widths.
    if (m_scrollBarVisibility == LegendBoxScrollBarVisibility.Vertical)
      height= (int) (m_rectLegendBox.Height - m_iBorderWidth * 2 - (int)m_verticalScrollBar.m_border.m_dWidth * 2);
    else
      height= (int) (m_rectLegendBox.Height - m_iBorderWidth * 2 - m_verticalScrollBar.m_size.Width - (int) m_verticalScrollBar.m_border.m_dWidth * 4);

    bool drawThumb= true;

    int iButtonW, iButtonH,
      yThumb= 0,
      thumbLength= 0,
      offsetX= 0, offsetY,
      bY1,
      thY;

    iButtonW= (int)m_verticalScrollBar.m_buttonOptions.m_dWidth;
    iButtonH= (int)m_verticalScrollBar.m_buttonOptions.m_dHeight;
    // offsetY is the top edge of the second button at the bottom of the bar.
    offsetY= y + height - iButtonH;

    if (m_verticalScrollBar.m_buttonOptions.m_bAutoSize)
      {
      iButtonW= width;
      iButtonH= iButtonW;
      offsetY= y + height - iButtonH;
      }

    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dWidth= iButtonW - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
    m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dHeight= iButtonH - 2 * m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
    //-----------
    if (m_verticalScrollBar.m_dLargeChange > m_verticalScrollBar.m_dMaximum- m_verticalScrollBar.m_dMinimum)
      {
      drawThumb= false;  // don't show thumb
      }
    else
      {
      // Same proportion and 10-pixel minimum as the horizontal thumb, measured along the track
      // height. The thumb's top edge sits just below the first button.
      thY= height - (iButtonH * 2);

      bY1= (int) (m_verticalScrollBar.m_dLargeChange * thY / (m_verticalScrollBar.m_dMaximum - m_verticalScrollBar.m_dMinimum) + 0.5);

      if (bY1 < 1) bY1= 1;

      if (bY1 < 10)
        thumbLength= 10;
      else
        thumbLength= bY1;

      int y2= (int) ( (m_verticalScrollBar.m_dValue - m_verticalScrollBar.m_dMinimum) * thY / (m_verticalScrollBar.m_dMaximum- m_verticalScrollBar.m_dMinimum));

      if (y2 > thY - thumbLength)
        y2= thY - thumbLength;

      yThumb= y + y2 + iButtonH;

      int bX1;

      if (m_verticalScrollBar.m_scrollThumbOptions.m_bAutoSize)
        bX1= width;
      else
        bX1= (int)m_verticalScrollBar.m_scrollThumbOptions.m_dHeight;

      int tickThick= (int)m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
      m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth= (float)(bX1 - 2 * tickThick);
      m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight= (float)(thumbLength - 2 * tickThick);
      offsetX= x;
      }

    m_verticalScrollBar.m_scrollBarBounds= new RectangleRD(x, y, width, height);

    // borders
    if (m_verticalScrollBar.m_bHasKeyFocus && m_verticalScrollBar.m_focusGeometry == null)
      {
      // The focus rectangle sits half a line width outside the bar, plus the border width for an
      // outer border, and is rebuilt only when missing.
      float outerOffset= (float)(m_verticalScrollBar.m_lineStyle.m_dWidth / 2);
      float borderOffset = 0;

      if (m_verticalScrollBar.m_border.m_style == BorderType.Outer)
      {
          outerOffset += (float)m_verticalScrollBar.m_border.m_dWidth;
          borderOffset  = (float)m_verticalScrollBar.m_border.m_dWidth;
      }

      global::ElvaRo.RenderingEngine.DrawData.Dispose(m_verticalScrollBar.m_focusGeometry);

      m_verticalScrollBar.m_focusGeometry = renderEngine.MakeBorderRectDrawData(
        new RectangleRD(x - outerOffset, y - outerOffset, (float)(width + 2 * borderOffset + m_verticalScrollBar.m_lineStyle.m_dWidth), (float)(height + 2 * borderOffset + m_verticalScrollBar.m_lineStyle.m_dWidth)),
        true,
        (float)m_verticalScrollBar.m_lineStyle.m_dWidth,
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_verticalScrollBar.m_lineStyle.m_enumPattern),
        m_verticalScrollBar.m_lineStyle.m_iPatternScale,
        (global::ElvaRo.RenderingDefinitions.LineAntialias)m_verticalScrollBar.m_lineStyle.m_enumAntiAliasing,
        m_verticalScrollBar.m_lineStyle.m_color.ToArgb(),
        m_verticalScrollBar.m_lineStyle.m_dashStyle);
      }

    // start, end value buttons
    if (m_verticalScrollBar.m_upButtonGeometry == null || m_verticalScrollBar.m_downButtonGeometry == null)
    {
      // draw scroll button 1,2
      ColorRD color1= m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD;
      ColorRD color2= m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD;

      // A pressed button is drawn with its colors swapped, and they are restored right after its
      // draw data is built.
      if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.upButton)
      {
        m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD = color2;
        m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD = color1;
      }

      renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_upButtonGeometry, 
        (new PointFloat[] { new PointFloat( x + width / 2.0f, y + iButtonH / 2.0f) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_buttonOptions.m_buttonShape),
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());

      m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD = color1;
      m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD = color2;

      if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.downButton)
      {
        m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD = color2;
        m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD = color1;
      }

      renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_downButtonGeometry, 
        (new PointFloat[] { new PointFloat(x + width / 2.0f, offsetY + iButtonH / 2.0f) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_buttonOptions.m_buttonShape),
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());

      m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color1RD = color1;
      m_verticalScrollBar.m_buttonOptions.m_buttonShape.m_color2RD = color2;
    }

    if (m_verticalScrollBar.m_upArrowGeometry == null || m_verticalScrollBar.m_downArrowGeometry == null)
      {
      // draw marker 1,2
      float angle= (float)m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle;
      // The arrow symbol is turned 180 degrees for the first button, then set back.
      m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle+= 180;
      int	dx= 0, dy= 0;

      if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked)
        {
        dx= 1;
        dy= 1;
        }

      if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
        {
        if (m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex < 0 || renderEngine.IsTextureDisposed(m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex))
            m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex = renderEngine.CreateTexture(m_verticalScrollBar.m_buttonOptions.m_symbol.m_renderingBitmap, m_verticalScrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
        }

      renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_upArrowGeometry, 
        (new PointFloat[1] { new PointFloat(x + width / 2.0f + dx, y + iButtonH / 2.0f + dy) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_buttonOptions.m_symbol), 
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());

      m_verticalScrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
      dx = 0;
      dy = 0;

      if (m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked)
        {
        dx= 1;
        dy= 1;
        }

      renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_downArrowGeometry, 
        (new PointFloat[] { new PointFloat(x + width / 2.0f + dx, offsetY + iButtonH / 2.0f + dy) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_buttonOptions.m_symbol), 
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());
      }

    // thumb
    if (m_verticalScrollBar.m_thumbGeometry == null)
    {
      ColorRD color1= m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD;
      ColorRD color2= m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD;
      // The thumb shows its pressed colors while it is being dragged or while the scroll box is
      // being selected.
      bool h= m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged || (m_verticalScrollBar.m_interactionState == InteractionState.Selecting && m_verticalScrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.scrollBox);

      if (h)
        {
        m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD= color2;
        m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD= color1;
        }

      renderEngine.MakeShapeListDrawData(ref m_verticalScrollBar.m_thumbGeometry, 
        (new PointFloat[] { new PointFloat(offsetX + width / 2.0f, yThumb + thumbLength / 2) }).ToRenderingType(), 
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape), 
        false, 
        false, 
        null,
        PointColoringTarget.Off.ToRenderingType());

      if (h)
        {
        m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD= color1;
        m_verticalScrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD= color2;
        }
      }

    // The focus border is drawn before the background, the buttons, the arrows and the thumb.
    if (m_verticalScrollBar.m_bHasKeyFocus)
      renderEngine.DrawWithDrawData(m_verticalScrollBar.m_focusGeometry);

    // background
    var rotationOrigin= new PointFloat(.5f, .5f);
    var rect = new RectangleRD(x, y, width, height);

    m_Chart.FillShape(rect, rotationOrigin, m_verticalScrollBar.m_backgroundFill, false,
        RectangleRD.Empty, 0, m_verticalScrollBar.m_border.m_style,
        (float)m_verticalScrollBar.m_border.m_dWidth, m_verticalScrollBar.m_border.m_color1,
        m_verticalScrollBar.m_border.m_color2, false);

    // Antialiasing follows the same rule as the horizontal bar: on for oval buttons, always on for
    // the arrows, on for an oval thumb, and off at the end.
    bool ovalButtons = false;

    if (m_verticalScrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
      {
      ovalButtons= true;
      }

    // disable marker sorting
    if (ovalButtons)
      renderEngine.EnableAntiAlias(true);
    renderEngine.DrawWithDrawData(m_verticalScrollBar.m_upButtonGeometry);
    renderEngine.DrawWithDrawData(m_verticalScrollBar.m_downButtonGeometry);
    if (!ovalButtons)
      renderEngine.EnableAntiAlias(true);
    renderEngine.DrawWithDrawData(m_verticalScrollBar.m_upArrowGeometry);
    renderEngine.DrawWithDrawData(m_verticalScrollBar.m_downArrowGeometry);
    renderEngine.EnableAntiAlias(false);

    if (drawThumb)
      {
      if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
        {
        renderEngine.EnableAntiAlias(true);
        }

      renderEngine.DrawWithDrawData(m_verticalScrollBar.m_thumbGeometry);

      if (m_verticalScrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
        {
        renderEngine.EnableAntiAlias(false);
        }
      }

    // The final height is stored for layout and hit testing.
    m_verticalScrollBar.m_size.Height= height;
    }
  #endregion

  #endregion
  }
}
