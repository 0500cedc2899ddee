/*
 * Maps polar chart values (angle in degrees, amplitude) to screen points and back, and keeps the
 * amplitude range, division settings and angular offsets that this mapping depends on. Setters for
 * range, angles and styles validate the new value, then notify series bound to the axis through
 * ScaleChanged, raise RangeChanged where the range moved, and forward a change flag through
 * OnPropertyChanged. recomputeRenderedAngles combines the angle origin, the axis start angle and
 * the amplitude label angle into the radian offsets used for amplitude-axis drawing and dragging.
 * InteractiveDeviceStateChanged hit-tests the pointer against scale nibs, axis labels and the
 * circle, stores angle and range snapshots on button down, and while dragging applies each move as
 * a delta to those snapshots. Cached draw data is owned here, freed in FreeDrawData and Dispose,
 * and dirty flags are raised whenever drawing must be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Extensions;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting.Axes
{
  /// <summary>
  /// Base class for polar axes.
  /// </summary>
  [Serializable()]
  [Description("Base class for polar axes.")]
  public class AxisPolarBase : AxisRoundBase
  {
      // Fields that this class reads and writes and that none of its files declared.
      internal bool mgi;

      // Fields that this class reads and writes and that none of its files declared.
      internal bool m_fDrawDataGridChanged;
      /// <summary>
      /// Raised by SetMarginOuter, and only when the margin value actually changes.
      /// </summary>
      internal bool m_fIsInnerMarginChanged;
      /// <summary>
      /// Raised when the mouse-over state differs from the previous call, on a button-down that
      /// starts an interaction, and on every drag step.
      /// </summary>
      internal bool m_fMouseRelatedPntrStateChanged;
      /// <summary>
      /// Its Width converts a pixel drag distance into amplitude units during drags; FreeDrawData
      /// resets it to an empty rectangle.
      /// </summary>
      internal global::ElvaRo.RenderingDefinitions.RectangleRD m_renderedWorkingAreaRect1;
      /// <summary>
      /// Angle in radians of the amplitude axis, written only by recomputeRenderedAngles.
      /// </summary>
      internal double mrenderedAmpltAxisAngleRad;
      /// <summary>
      /// Origin angle, sign-adjusted for a reversed axis, plus the amplitude axis start angle, in
      /// radians; written by recomputeRenderedAngles.
      /// </summary>
      internal double mrenderedAngleOffsetRad;
      /// <summary>
      /// Raised when the parent, the inner margin or the amplitude labels angle changes, and when
      /// draw data is freed, so angular drawing is rebuilt.
      /// </summary>
      internal bool mrenderedAngularAxisChanged;

    /// <summary>
    /// The delegate to use for handlers that receive the RangeChanged event.
    /// </summary>
    /// <param name="sender">Event source.</param>
    /// <param name="e">Event data.</param>
    [Description("The delegate to use for handlers that receive the RangeChanged event.")]
    public delegate void RangeChangedEventHandler(object sender, RangeChangedPolarEventArgs e);

    /// <summary>
    /// The delegate to use for handlers that receive the SupplyCustomAmplitudeString event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="SupplyCustomAmplitudeStringEventArgs"/> instance containing the event data.</param>
    [Description("The delegate to use for handlers that receive the SupplyCustomAmplitudeString event.")]
    public delegate void SupplyCustomAmplitudeStringEventHandler(object sender, SupplyCustomAmplitudeStringEventArgs e);

    /// <summary>
    /// Polar view that owns this axis; set by the owner constructor and SetNewParent, cleared in
    /// Dispose. ScaleChanged does nothing while it is null.
    /// </summary>
    protected ElvaRo.WPF.Charting.Views.ViewPolar.ViewPolarBase m_View;

    /// <summary>
    /// Margin in pixels, default 5; a change marks view sizing dirty because neighbouring axes move
    /// too.
    /// </summary>
    internal int m_iMarginInner = 5;
    /// <summary>
    /// The tick styles and grids are created in Construct and owned by this axis: the setters
    /// dispose a replaced instance and Dispose releases the current ones.
    /// </summary>
    internal AxisTickStyleRound m_majorTickStyle;
    internal AxisTickStyleRound m_minorTickStyle;
    internal GridOptionsRound m_majorGrid;
    internal GridOptionsRound m_minorGrid;
    /// <summary>
    /// Number of minor divisions per major division; MinorDivCount ignores values below 1.
    /// </summary>
    internal int m_iMinorDivCount = 5;
    internal bool m_bAllowMouseScrolling = true;
    /// <summary>
    /// When true, FromPolarCoord and ToPolarCoord place the maximum amplitude at the inner radius
    /// and the minimum at the outer edge.
    /// </summary>
    internal bool m_bAmplitudeReversed = false;
    /// <summary>
    /// When true, every drag delta is rounded to a multiple of the major division magnitude.
    /// </summary>
    internal bool m_bMouseDragSnapToDiv = false;

    /// <summary>
    /// To draw inner space on the circle.
    /// </summary>
    internal int m_innerCircleRadiusPercentage = 0;
    /// <summary>
    /// Values as given by the user in degrees; the radian forms used in computations live in
    /// mangleOriginRad and mrenderedAmpltLabelAngleRad.
    /// </summary>
    internal double m_dAngleOriginUI;
    internal double m_dAmplitudeAxisDeltaAngleUI;
    internal AxisAngleType m_eAmplitudeAxisAngleType;

    /// <summary>
    /// Read through AmplitudeLabelsVisible; its setter raises a change with flag 1024.
    /// </summary>
    internal bool m_bAmplitudeLabelsVisible = true;

    /// <summary>
    /// In internal computations radians are used.
    /// </summary>
    [NonSerialized()]
    internal double mangleOriginRad = 0.0;
    /// <summary>
    /// Amplitude axis angle in radians from AmplitudeAxisAngle, pulled back by one turn when it
    /// lies outside plus or minus 2π.
    /// </summary>
    [NonSerialized()]
    internal double mrenderedAmpltLabelAngleRad = 0.0;

    /// <summary>
    /// Serialization skips this cached inner radius.
    /// </summary>
    [NonSerialized()]
    internal double mrenderedRadiusInner = 0.0;

    /// <summary>
    /// Pointer angle in radians at button down, from Atan2, so it lies in -π..π; each drag move
    /// measures its angle relative to this value.
    /// </summary>
    protected double m_dDragStartAngle = 0.0;
    /// <summary>
    /// Origin at drag start, so a circle drag sets origin plus total drag angle instead of adding
    /// up small per-move steps.
    /// </summary>
    protected double m_dOrigAngleAtDragStart = 0.0;
    /// <summary>
    /// Backing value for mrenderedAmpltAxisStartAngle; added to the origin in
    /// recomputeRenderedAngles.
    /// </summary>
    private double m_dAngleAxisStart = 0.0;

    [NonSerialized()]
    private double m_dMinAmplitudeOrig;
    [NonSerialized()]
    private double m_dMaxAmplitudeOrig;

    /// <summary>
    /// Controls angular tick drawing; changes mark sizing dirty and grid draw data changed.
    /// </summary>
    protected bool m_bAngularTicksVisible = true;

    /// <summary>
    /// True: a range change keeps the division count and recomputes the magnitude. False: it keeps
    /// the magnitude and recomputes the count.
    /// </summary>
    internal bool m_bKeepDivCount = true;

    /// <summary>
    /// Default amplitude range is 0 to 10.
    /// </summary>
    internal double m_dMaxAmplitude = 10.0;
    internal double m_dMinAmplitude = 0.00;

    /// <summary>
    /// This angle tells where to place the labels of the amplitude axis.
    /// </summary>
    internal double m_dAmplitudeLabelsAngle = 0;

    /// <summary>
    /// When changed, view sizing is marked dirty since the axis shares the previous axis's space.
    /// </summary>
    private bool m_bUsePrevAxisDiam = false;

    [NonSerialized()]
    internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_textList = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

    [NonSerialized()]
    internal global::ElvaRo.RenderingEngine.DrawData m_ddMinorTicks;

    [NonSerialized()]
    internal global::ElvaRo.RenderingEngine.DrawData m_ddMajorAxisTicks;

    [NonSerialized()]
    internal List<global::ElvaRo.RenderingEngine.DrawData> m_majorGriRingDa;

    [NonSerialized()]
    internal List<global::ElvaRo.RenderingEngine.DrawData> m_minorGriRingDa;

    /// <summary>
    /// The range changed event.
    /// </summary>
    [NonSerialized()]
    private RangeChangedEventHandler mRangeChanged;

    /// <summary>
    /// To make it possible to easily format String for amplitude values.
    /// </summary>
    [NonSerialized()]
    internal string m_amplitudeFormat = null;

    /// <summary>
    /// Stores the owner as the polar view here, while the base constructor receives it as its
    /// general owner.
    /// </summary>
    protected AxisPolarBase(ElvaRo.WPF.Charting.Views.ViewPolar.ViewPolarBase owner) : base(owner)
    {
      m_View = owner;
    }

    /// <summary>
    /// Constructs this object.
    /// </summary>
    public AxisPolarBase()
    {
    }

    /// <summary>
    /// Order matters: the minor tick style and the major grid take their colours from the major
    /// tick style, and the minor grid takes its colour from the minor tick style, so the major tick
    /// style must exist first.
    /// </summary>
    protected override void Construct()
    {
      CreateMajorDivTickStyle();
      CreateMinorDivTickStyle();

      CreateMajorGrid();
      CreateMinorGrid();

      base.Construct();
    }

    /// <summary>
    /// Performs object disposal operations.
    /// </summary>
    /// <param name="disposing">True if called by explicit dispose.</param>
    protected override void Dispose(bool disposing)
    {
      // Owned objects are disposed only on an explicit dispose; in both paths the references below
      // are cleared.
      if (disposing)
      {
        FreeDrawData();
        if (m_textList != null)
        {
          global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_textList);
        }

        if (m_majorTickStyle != null)
        {
          m_majorTickStyle.Dispose();
        }

        if (m_minorTickStyle != null)
        {
          m_minorTickStyle.Dispose();
        }

        if (m_majorGrid != null)
        {
          m_majorGrid.Dispose();
        }

        if (m_minorGrid != null)
        {
          m_minorGrid.Dispose();
        }
      }

      m_majorGrid = null;
      m_minorGrid = null;
      m_textList = null;

      m_View = null;

      m_ddMajorAxisTicks = null;
      m_majorTickStyle = null;
      m_minorTickStyle = null;

      // call the base class dispose method
      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the labels font.
    /// </summary>
    protected override void CreateLabelsFont()
    {
      // The platform font reference is built from the shared default font; OnDeserialized rebuilds
      // the font the other way round.
      m_labelsFont = DefaultFonts.Create(FontUsage.AxisPolarBaseLabels);
      m_labelsFontRef = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_labelsFont, this);
    }

    private void CreateMajorDivTickStyle()
    {
      m_majorTickStyle = new AxisTickStyleRound(this);
      // Major ticks are 8 pixels long and minor ticks 6, both aligned Near.
      m_majorTickStyle.m_iLineLength = 8;
      ChartTools.SetColorAndUpdateColorRD(ref m_majorTickStyle.m_colorUI, DefaultColors.AxisMajorDivTick, ref m_majorTickStyle.m_color);
      m_majorTickStyle.m_enumAlignment = Alignment.Near;
    }

    private void CreateMinorDivTickStyle()
    {

      m_minorTickStyle = new AxisTickStyleRound(this);
      m_minorTickStyle.m_iLineLength = 6;


      // Minor ticks use the major tick colour at half alpha; for example alpha 255 gives 127.
      Color tickColor =
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(m_majorTickStyle.m_color.A / 2,
        m_majorTickStyle.m_color.R, m_majorTickStyle.m_color.G, m_majorTickStyle.m_color.B));

      ChartTools.SetColorAndUpdateColorRD(ref m_minorTickStyle.m_colorUI, tickColor, ref m_minorTickStyle.m_color);
      m_minorTickStyle.m_enumAlignment = Alignment.Near;
    }

    protected void CreateMajorGrid()
    {
      m_majorGrid = new GridOptionsRound(this);

      // The major grid uses the major tick colour at a quarter of its alpha; for example 255 gives
      // 63.
      Color gridColor =
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(m_majorTickStyle.m_color.A / 4,
        m_majorTickStyle.m_color.R,
        m_majorTickStyle.m_color.G,
        m_majorTickStyle.m_color.B));

      ChartTools.SetColorAndUpdateColorRD(ref m_majorGrid.m_colorUI, gridColor, ref m_majorGrid.m_color);
      m_majorGrid.m_enumPattern = LinePattern.Dot;
      // The major grid dot pattern uses scale 2, the minor grid scale 1.
      m_majorGrid.m_iPatternScale = 2;
      m_majorGrid.m_bVisible = true;
    }

    protected void CreateMinorGrid()
    {
      m_minorGrid = new GridOptionsRound(this);

      // The minor grid uses a quarter of the minor tick alpha; with the defaults 127 gives 31,
      // about an eighth of the major tick alpha.
      Color gridColor =
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(new ColorRD((byte)(m_minorTickStyle.m_color.A / 4),
        m_minorTickStyle.m_color.R,
        m_minorTickStyle.m_color.G,
        m_minorTickStyle.m_color.B));

      ChartTools.SetColorAndUpdateColorRD(ref m_minorGrid.m_colorUI, gridColor, ref m_minorGrid.m_color);
      m_minorGrid.m_enumPattern = LinePattern.Dot;
      m_minorGrid.m_iPatternScale = 1;
      m_minorGrid.m_bVisible = true;
    }

    /// <summary>
    /// Releases all cached drawing and raises the angular and grid dirty flags so the next render
    /// rebuilds them. The text list is replaced with a new empty list so it stays usable after this
    /// call.
    /// </summary>
    internal override void FreeDrawData()
    {
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMinorTicks);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_angularGridGraphics);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMajorAxisTicks);
      global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_majorGriRingDa);
      global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_minorGriRingDa);
      mrenderedAngularAxisChanged = true;
      m_fDrawDataGridChanged = true;
      m_majorGriRingDa = null;
      m_minorGriRingDa = null;
      m_renderedWorkingAreaRect1 = new RectangleRD();
      global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_textList);
      m_textList = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddAxis);

      base.FreeDrawData();
    }

    /// <summary>
    /// The setter does nothing when the value is unchanged; otherwise it recomputes the rendered
    /// angles at once so they follow the new start angle.
    /// </summary>
    internal double mrenderedAmpltAxisStartAngle
    {
      get { return m_dAngleAxisStart; }
      set
      {
        if (m_dAngleAxisStart == value) { return; }
        m_dAngleAxisStart = value;

        recomputeRenderedAngles();
      }
    }

    /// <summary>
    /// Example: not reversed, origin π/2, start 0, label angle π/4. The offset is π/2. Relative
    /// gives an axis angle of π/2+0+π/4 = 3π/4, while Absolute gives π/4 whatever the origin. When
    /// reversed, only the origin and label angle are negated; the start angle keeps its sign.
    /// </summary>
    internal void recomputeRenderedAngles()
    {
      int multiplier = m_bReversed ? -1 : 1;
      mrenderedAngleOffsetRad = multiplier * mangleOriginRad + m_dAngleAxisStart;
      if (m_eAmplitudeAxisAngleType.Equals(AxisAngleType.Absolute))
      {
        mrenderedAmpltAxisAngleRad = multiplier * mrenderedAmpltLabelAngleRad;
      }
      else
      {
        mrenderedAmpltAxisAngleRad = multiplier * mangleOriginRad + m_dAngleAxisStart + mrenderedAmpltLabelAngleRad;
      }
    }

    /// <summary>
    /// Writes the inner margin and returns true only when the value changed, so MarginInner raises
    /// a property change only then.
    /// </summary>
    private bool SetMarginOuter(int outerMargin)
    {
      if (m_iMarginInner == outerMargin) { return false; }
      m_iMarginInner = outerMargin;
      mrenderedAngularAxisChanged = true;
      m_fIsInnerMarginChanged = true;

      // changing this property affects adjacent axes
      if (m_ViewBase != null) { m_ViewBase.MarkSizingDirty(); }
      return true;
    }

    /// <summary>
    /// Changes coming from either grid or the major tick style flag the grid draw data; the event
    /// is then forwarded with this axis as sender.
    /// </summary>
    internal override void OnPropertyChanged(
      object sender, object source, uint pintAxisChangeType, string pstrChangedPropertyName)
    {
      if (sender == m_majorGrid || sender == m_minorGrid || sender == m_majorTickStyle)
      {
        m_fDrawDataGridChanged = true;
      }
      base.OnPropertyChanged(this, source, pintAxisChangeType, pstrChangedPropertyName);
    }

    /// <summary>
    /// Sets the new range of the chart
    /// </summary>
    /// <param name="minimum"></param>
    /// <param name="maximum"></param>
    public void SetRange(double minimum, double maximum)
    {
      // Normalizes the input: swaps reversed bounds (SetRange(5, 2) gives 2..5), widens equal
      // bounds by cdMinRange, and turns infinities into the largest finite doubles.
      double min_ = minimum;
      double max_ = maximum;

      if (minimum > maximum)
      {
        min_ = maximum;
        max_ = minimum;
      }

      if (min_ == max_)
      {
        max_ += cdMinRange;
      }

      if (Double.IsNegativeInfinity(min_))
      {
        min_ = Double.MinValue;
      }

      if (Double.IsPositiveInfinity(max_))
      {
        max_ = Double.MaxValue;
      }

      // just save cycles if nothing changed
      if (min_ == m_dMinAmplitude && max_ == m_dMaxAmplitude) { return; }

      // Min is written straight to the field and max through MaxAmplitude, so one RangeChanged,
      // series notification and property change fire. The max setter also clamps max against the
      // new min and recomputes divisions.
      m_dMinAmplitude = min_;
      MaxAmplitude = max_;
    }

    /// <summary>
    /// Tells each series on this axis that is a SeriesBasePolar about the new scale; other item
    /// types are skipped.
    /// </summary>
    private void ScaleChanged()
    {
      if (m_View == null)
      {
        return;
      }
      foreach (RoundItemBase objOwn in m_View.GetSeriesOfAxis(this as AxisPolar))
      {
        var @base = objOwn as SeriesPolar.SeriesBasePolar;
        if (@base != null)
        {
          @base.OnAxisScaleChanged();
        }
      }
    }

    /// <summary>
    /// Calls RangeChanged delegates of this class object.
    /// </summary>
    internal void OnRangeChanged(ref bool cancelRendering)
    {

      // if changed and process data automatically
      if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_bAllowRangeChangedEvent && mRangeChanged != null)
      {
        // info
        RangeChangedPolarEventArgs rangeArgs = new RangeChangedPolarEventArgs();
        // Handlers may set CancelRendering; the value is copied back to the caller, and the
        // setters turn it into the 0x8000 change flag.
        rangeArgs.Axis = this;
        rangeArgs.CancelRendering = cancelRendering;
        rangeArgs.NewMax = m_dMaxAmplitude;
        rangeArgs.NewMin = m_dMinAmplitude;

        // Call delegate
        mRangeChanged(this, rangeArgs);

        // cancel funct redraw event
        cancelRendering = rangeArgs.CancelRendering;
      }
    }

    /// <summary>
    /// A different grid instance disposes the old grid and its cached rings. The same instance is
    /// only re-parented. Null also clears the ring cache.
    /// </summary>
    private void SetMajorGrid(GridOptionsRound majorGrid)
    {
      if (m_majorGrid != majorGrid)
      {
        if (m_majorGrid != null)
        {
          m_majorGrid.Dispose();
        }
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(m_majorGriRingDa);
        m_majorGriRingDa = null;

      }
      m_majorGrid = majorGrid;

      if (m_majorGrid != null)
      {
        m_majorGrid.SetNewParent(this);
      }
      else
      {
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(m_majorGriRingDa);
        m_majorGriRingDa = null;
      }
    }

    private void SetMinorGrid(GridOptionsRound minorGrid)
    {
      if (m_minorGrid != minorGrid)
      {
        if (m_minorGrid != null)
        {
          m_minorGrid.Dispose();
        }
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(m_minorGriRingDa);
        m_minorGriRingDa = null;

      }
      m_minorGrid = minorGrid;

      if (m_minorGrid != null)
      {
        m_minorGrid.SetNewParent(this);
      }
      else
      {
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(m_minorGriRingDa);
        m_minorGriRingDa = null;
      }
    }

    /// <summary>
    /// Cached angular tick graphics are dropped on every call, even when the same style instance is
    /// set again.
    /// </summary>
    private void SetMajorDivTickStyle(AxisTickStyleRound majorTickStyle)
    {
      if (m_majorTickStyle != majorTickStyle)
      {
        if (m_majorTickStyle != null)
        {
          m_majorTickStyle.Dispose();
        }
      }
      m_majorTickStyle = majorTickStyle;

      if (m_majorTickStyle != null)
      {
        m_majorTickStyle.SetNewParent(this);
      }
      global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_angularTicksGraphics);
      m_angularTicksGraphics = null;
    }

    /// <summary>
    /// Cached minor tick drawing is dropped only when the style instance changes or is set to null.
    /// </summary>
    private void SetMinorDivTickStyle(AxisTickStyleRound minorTickStyle)
    {
      if (m_minorTickStyle != minorTickStyle)
      {
        if (m_minorTickStyle != null)
        {
          m_minorTickStyle.Dispose();
        }
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddMinorTicks);
        m_ddMinorTicks = null;
      }
      m_minorTickStyle = minorTickStyle;

      if (m_minorTickStyle != null)
      {
        m_minorTickStyle.SetNewParent(this);
      }
      else
      {
        global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddMinorTicks);
        m_ddMinorTicks = null;
      }
    }

    /// <summary>
    /// Sets the current/proper system cursor visible. Call this when the mouse moves, for example.
    /// </summary>
    public override void SetProperCursor()
    {
      // During an axis drag, the drag cursor is shown only when scrolling is allowed; otherwise
      // the cursor is left as it is. All other states defer to the base.
      if (m_mouseDragState == MouseDragState.AxisDrag)
      {
        if (m_bAllowMouseScrolling)
        {
          SetChartCursor(m_cursorAxisDrag);
        }
      }
      else
      {
        base.SetProperCursor();
      }

    }

    /// <summary>
    /// Returns true only on a real change, and marks view sizing dirty because adjacent axes share
    /// the diameter.
    /// </summary>
    private bool SetUsePreviousAxisDiameter(bool usePreviousAxisDiameter)
    {
      if (m_bUsePrevAxisDiam == usePreviousAxisDiameter) { return false; }

      m_bUsePrevAxisDiam = usePreviousAxisDiameter;

      // changing this property affects adjacent axes
      if (m_ViewBase != null) { m_ViewBase.MarkSizingDirty(); }
      return true;
    }

    /// <summary>
    /// Marks both sizing and grid draw data dirty, since tick visibility changes the space the
    /// angular labels need.
    /// </summary>
    private bool SetAngularTicksVisible(bool angularTicksVisible)
    {
      if (m_bAngularTicksVisible == angularTicksVisible) { return false; }

      m_bAngularTicksVisible = angularTicksVisible;

      if (m_ViewBase != null) { m_ViewBase.MarkSizingDirty(); }
      m_fDrawDataGridChanged = true;

      return true;
    }

    /// <summary>
    /// Only flags angular drawing; the caller raises the property change with flag 0.
    /// </summary>
    private bool SetAmplitudeLabelsAngle(double amplitudeLabelsAngle)
    {
      if (m_dAmplitudeLabelsAngle == amplitudeLabelsAngle) { return false; }

      m_dAmplitudeLabelsAngle = amplitudeLabelsAngle;
      mrenderedAngularAxisChanged = true;

      return true;
    }

    /// <summary>
    /// Handlers write the custom text into the args, which the caller reads back; with no handlers
    /// the args are left untouched.
    /// </summary>
    protected void ValueToString(SupplyCustomAmplitudeStringEventArgs args)
    {
      if (SupplyCustomAmplitudeString != null)
      {
        SupplyCustomAmplitudeString(this, args);
      }
    }

    /// <inheritdoc />
    [System.Runtime.Serialization.OnDeserialized()]
    protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
      // labels font reference
      m_labelsFont = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_labelsFontRef);

      // The text list is NonSerialized, so it is null after deserialization and must be recreated
      // before drawing.
      m_textList = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
    }


    /// <summary>
    /// Associates this object with an instance of the chartnode.
    /// </summary>
    /// <param name="pobjNewOwn">Object to associate this object with.</param>
    /// <returns>Set to true if association changed on any property by this call, otherwise set to false.</returns>
    internal override bool SetNewParent(IChartNodeInt pobjNewOwn)
    {
      // On a new owner, drawing is flagged dirty and the owner is re-cast; an owner that is not a
      // ViewPolarBase leaves m_View null.
      bool retval = false;

      // associate with the view
      if (m_View != pobjNewOwn)
      {
        retval = true;
        mrenderedAngularAxisChanged = true;
        m_fDrawDataGridChanged = true;
        m_View = pobjNewOwn as ElvaRo.WPF.Charting.Views.ViewPolar.ViewPolarBase;
      }

      // The base result is taken first, then each owned child is re-parented to this axis and its
      // result OR-ed in.
      retval = base.SetNewParent(pobjNewOwn);

      // pass on the call to all owned objects that derive from IChartNode
      if (m_majorTickStyle != null) { retval |= m_majorTickStyle.SetNewParent(this); }
      if (m_minorTickStyle != null) { retval |= m_minorTickStyle.SetNewParent(this); }
      if (m_title != null) { retval |= m_title.SetNewParent(this); }
      if (m_units != null) { retval |= m_units.SetNewParent(this); }
      if (m_majorGrid != null) { retval |= m_majorGrid.SetNewParent(this); }
      if (m_minorGrid != null) { retval |= m_minorGrid.SetNewParent(this); }
      if (m_scaleNib != null) { retval |= m_scaleNib.SetNewParent(this); }

      // Also reports a change while the angular dirty flag is set.
      return retval || mrenderedAngularAxisChanged;
    }

    /// <inheritdoc />
    internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs pargsMouseStateR, UserInteractiveDeviceEventType penumMouseEvent, global::ElvaRo.Common.InternalEnums.PositionOverStatus pobjMouseStd, bool pfIsAxisInteractionAllowed, bool pfOverControl
      , bool pfIsDiameterInteractionAllowed)
    {
      // A hidden axis ignores all pointer input and reports no change.
      if (!m_bVisible)
      {
        return false;
      }
      // The base always receives true for axis interaction, whatever the caller passed.
      base.InteractiveDeviceStateChanged(pargsMouseStateR, penumMouseEvent, pobjMouseStd, true, pfOverControl
        , pfIsDiameterInteractionAllowed);

      // save previous mouse state
      m_activeMouseOverState = m_mouseOverState;

      // init mouse over state
      m_mouseOverState = MouseOverState.None;

      // detect mouse is pointing above this axis
      if (!pfOverControl)
      {
        // Hit tests run in priority order: first scale nib, second scale nib, axis labels and
        // title, then the circle drag area. The first match wins, and no test runs while the
        // pointer is over another control.
        if (m_bAllowMouseScaling && IsOverScaleNib(m_scaleNibRect1, pargsMouseStateR))
        {
          m_mouseOverState = MouseOverState.BottomOrLeft;
        }
        else if (m_bAllowMouseScaling && IsOverScaleNib(m_scaleNibRect2, pargsMouseStateR))
        {
          m_mouseOverState = MouseOverState.TopOrRight;
        }
        else if (m_bDiamAxisLineVisible && IsOverAxisLabelTitle(m_iMouseX, m_iMouseY))
        {
          m_mouseOverState = MouseOverState.Axis;
        }
        else if (m_bAngularAxisCircleVisible && IsOverDragArea(m_iMouseX, m_iMouseY))
        {
          m_mouseOverState = MouseOverState.Circle;
        }

      }

      if (m_mouseOverState != MouseOverState.None)
      {
        HandleOver();
      }
      else
      {
        HandleNotOver();
      }

      // Hovering over any part moves an idle axis to IdleOver, so a later press can start a
      // selection.
      if (m_mouseOverState != MouseOverState.None && m_interactionState == InteractionState.Idle)
      {
        m_interactionState = InteractionState.IdleOver;
      }
      if (m_activeMouseOverState != m_mouseOverState)
      {
        m_fMouseRelatedPntrStateChanged = true;
      }

      float centerX = m_centerPoint.X;
      float centerY = m_centerPoint.Y;

      // process dragging
      if (m_interactionState == InteractionState.Selecting)
      {
        // On press, the vector from the centre to the press point is found, with y flipped because
        // screen y grows downward. Example: centre (100,100), press (150,100) gives vx 50, vy 0,
        // length 50, angle 0.
        if (penumMouseEvent == UserInteractiveDeviceEventType.ButtonDown)
        {
          double vx = m_iSelectingMouseX - centerX;
          double vy = centerY - m_iSelectingMouseY;

          double den = Math.Sqrt(vx * vx + vy * vy);
          vx /= den; vy /= den;
          m_dDragStartAngle = Math.Atan2(vy, vx);

          // Distance of the press point along the rendered amplitude axis; later moves are
          // compared with it to get the drag distance.
          m_dOrigVectorLen =
            MathRoutines.ProjectionLength(den, m_dDragStartAngle - m_dAmplitudeAxisRenderedAngleRad);

          m_dOrigAngleAtDragStart = mangleOriginRad;

          // Axis and nib drags snapshot the range, a circle drag needs only the angle snapshot,
          // and anything else cancels to IdleOver.
          switch (m_mouseOverState)
          {
            case MouseOverState.Axis:
              if (m_bAllowMouseScrolling)
              {
                m_mouseDragState = MouseDragState.AxisDrag;
                m_dMinAmplitudeOrig = m_dMinAmplitude;
                m_dMaxAmplitudeOrig = m_dMaxAmplitude;
              }
              break;
            case MouseOverState.Circle:
              m_mouseDragState = MouseDragState.CircleDrag;
              break;
            case MouseOverState.BottomOrLeft:
              if (m_bAllowMouseScaling)
              {
                m_mouseDragState = MouseDragState.ScaleNibFirst;
                m_dMinAmplitudeOrig = m_dMinAmplitude;
                m_dMaxAmplitudeOrig = m_dMaxAmplitude;
              }
              break;
            case MouseOverState.TopOrRight:
              if (m_bAllowMouseScaling)
              {
                m_mouseDragState = MouseDragState.ScaleNibSecond;
                m_dMinAmplitudeOrig = m_dMinAmplitude;
                m_dMaxAmplitudeOrig = m_dMaxAmplitude;
              }
              break;
            default:
              m_mouseDragState = MouseDragState.None;
              m_interactionState = InteractionState.IdleOver;
              break;
          }

          m_fMouseRelatedPntrStateChanged = true;
          // Returns at once so the press is reported as handled even before any movement.
          return true;
        }
        else if (penumMouseEvent == UserInteractiveDeviceEventType.Moved)
        {
          // The first move after a selection press turns it into a drag, which is handled below in
          // the same call.
          m_interactionState = InteractionState.Drag;
        }
      }

      if (m_interactionState == InteractionState.Drag)
      {
        double vx = m_iMouseX - centerX;
        double vy = centerY - m_iMouseY;

        double den = Math.Sqrt(vx * vx + vy * vy);
        vx /= den; vy /= den;
        double angle = Math.Atan2(vy, vx);

        // Rotation since the press in radians; a reversed angular axis negates it so the origin
        // follows the pointer.
        double dragAngle = angle - m_dDragStartAngle;
        if (m_bReversed)
        {
          dragAngle = -dragAngle;
        }

        double dist =
          MathRoutines.ProjectionLength(den, angle - m_dAmplitudeAxisRenderedAngleRad);

        // Example: original projection 120, now 100, range 0..10 and working width 200 give delta
        // (120−100)·10/200 = 1. An axis drag then shifts the range to 1..11.
        double delta = (m_dOrigVectorLen - dist) *
          (m_dMaxAmplitudeOrig - m_dMinAmplitudeOrig) / m_renderedWorkingAreaRect1.Width;

        if (m_bAmplitudeReversed)
        {
          delta = -delta;
        }

        if (m_bMouseDragSnapToDiv)
        {
          // With snapping, a delta of 1.3 and major division 1 becomes a shift of one division.
          delta = ChartTools.RoundToNearestInterval(delta, m_dMajorDivMagnitude);
        }

        switch (m_mouseDragState)
        {
          case MouseDragState.AxisDrag:
            if (m_bAllowMouseScrolling)
            {
              // As in SetRange, min goes to the field and max through the setter, so one range
              // notification fires per move.
              m_dMinAmplitude = m_dMinAmplitudeOrig + delta;
              MaxAmplitude = m_dMaxAmplitudeOrig + delta;
            }
            break;
          case MouseDragState.CircleDrag:
            // Example: a drag start angle of 0 and a pointer now at π/2 turn the original origin
            // by 90°.
            AngleOrigin = MathRoutines.RadiansAsDegrees(m_dOrigAngleAtDragStart + dragAngle);
            break;
          case MouseDragState.ScaleNibFirst:
            // A reversed scale nib flips the delta so the nib moves the same way as the pointer.
            if (m_scaleNib.m_bReversed)
            {
              delta = -delta;
            }
            if (m_bAllowMouseScaling)
            {
              MinAmplitude = m_dMinAmplitudeOrig + delta;
            }
            break;
          case MouseDragState.ScaleNibSecond:
            if (m_scaleNib.m_bReversed)
            {
              delta = -delta;
            }
            if (m_bAllowMouseScaling)
            {
              MaxAmplitude = m_dMaxAmplitudeOrig + delta;
            }
            break;
          default:
            break;
        }
        m_fMouseRelatedPntrStateChanged = true;

        return true;
      }
      else if (m_interactionState == InteractionState.Release)
      {
        if (m_mouseOverState == MouseOverState.None)
        {
          m_interactionState = InteractionState.Idle;
        }
      }
      else
      {
        // Any state other than drag or release ends the drag mode.
        m_mouseDragState = MouseDragState.None;

        if (m_mouseOverState == MouseOverState.None)
        {
          m_interactionState = InteractionState.Idle;
        }
      }

      // return true if mouse state changed
      return m_interactionState != m_enumPrevState;
    }


    /// <summary>
    /// Translates the coordinates from custom units to screen pixels
    /// </summary>
    /// <param name="Point"></param>
    /// <returns></returns>
    public override PointFloat ValueToCoord(IPointRound Point, bool UseDip = true)
    {
      return ValueToCoord((IPointPolar)Point, UseDip);
    }

    /// <summary>
    /// Same mapping as ValueToCoord(IPointPolar) but from raw values. Example: grid diameter 200,
    /// inner 10 %, range 0..10 give outer radius 100, inner 10 and 9 pixels per unit, so amplitude
    /// 5 lies at radius 55.
    /// </summary>
    public PointFloat ValueToCoordDouble(double angle, double amplitude, bool UseDip = true)
    {
      PointFloat pointRet;
      pointRet = new PointFloat();

      double renderedCirRad = m_dGridDiameterMax / 2.0;
      float retX;
      float retY;
      double renderedRadiusInner = renderedCirRad * m_innerCircleRadiusPercentage / 100.0;
      double renderedRadiusInterval = (renderedCirRad - renderedRadiusInner) / (m_dMaxAmplitude - m_dMinAmplitude);
      FromPolarCoord(angle, amplitude, renderedRadiusInner, renderedRadiusInterval, out retX, out retY, UseDip);
      pointRet.X = retX;
      pointRet.Y = retY;
      return pointRet;

    }

    /// <inheritdoc />
    public PointFloat ValueToCoord(IPointPolar point, bool useDip = true)
    {
      PointFloat pointRet;
      pointRet = new PointFloat();

      // The radius scale is rebuilt on every call; callers that map many points can use
      // GetRenderedRadiusInnerInterval once with FromPolarCoord instead.
      double renderedCirRad = m_dGridDiameterMax / 2.0;
      float retX;
      float retY;
      double renderedRadiusInner = renderedCirRad * m_innerCircleRadiusPercentage / 100.0;
      double renderedRadiusInterval = (renderedCirRad - renderedRadiusInner) / (m_dMaxAmplitude - m_dMinAmplitude);
      FromPolarCoord(point.Angle, point.Amplitude, renderedRadiusInner, renderedRadiusInterval, out retX, out retY, useDip);
      pointRet.X = retX;
      pointRet.Y = retY;
      return pointRet;

    }

    /// <summary>
    /// Precompute invariant to speed up the transaltion from custom units to screen pixels
    /// </summary>
    /// <param name="renderedRadiusInner"></param>
    /// <param name="renderedRadiusInterval"></param>
    internal void GetRenderedRadiusInnerInterval(out double renderedRadiusInner, out double renderedRadiusInterval)
    {
      // Returns the inner radius and the pixels per amplitude unit, both derived from the current
      // grid diameter and range.
      var renderedCirRad = m_dGridDiameterMax / 2.0;
      renderedRadiusInner = renderedCirRad * m_innerCircleRadiusPercentage / 100.0;
      renderedRadiusInterval = (renderedCirRad - renderedRadiusInner) / (m_dMaxAmplitude - m_dMinAmplitude);
    }

    /// <summary>
    /// Radius grows from the inner circle by amplitude minus min, or by max minus amplitude when
    /// reversed. The degree angle is turned to radians, negated when reversed, and offset by the
    /// rendered angular axis angle.
    /// </summary>
    internal void FromPolarCoord(double angle, double amplitude, double renderedRadiusInner, double renderedRadiusInterval, out float x, out float y, bool useDip = true)
    {

      double radius;
      if (m_bAmplitudeReversed)
      {
        radius = renderedRadiusInner + (m_dMaxAmplitude - amplitude) * renderedRadiusInterval;
      }
      else
      {
        radius = renderedRadiusInner + (amplitude - m_dMinAmplitude) * renderedRadiusInterval;
      }

      double calcRenderedCircularAngleRad;
      if (m_bReversed)
      {
        calcRenderedCircularAngleRad = -Extensions.Extensions.DegToRad(angle) + m_dAngularAxisRenderedAngleRad;
      }
      else
      {
        calcRenderedCircularAngleRad = Extensions.Extensions.DegToRad(angle) + m_dAngularAxisRenderedAngleRad;
      }
      PointFloat pointNewDpi = useDip ? new PointFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor) : new PointFloat(1.0f, 1.0f);
      // Y subtracts the sine because screen y grows downward. Example: centre (100,100), radius
      // 55, total angle 0 gives (155,100). With useDip the result is divided by the DPI factors.
      x = ((float)(m_centerPoint.X + radius * Math.Cos(calcRenderedCircularAngleRad))) / pointNewDpi.X;
      y = ((float)(m_centerPoint.Y - radius * Math.Sin(calcRenderedCircularAngleRad))) / pointNewDpi.Y;

    }

    internal ElvaRo.RenderingDefinitions.PointFloat FromPolarCoord(double angle, double Amplitude, bool toNewDpi = false)
    {

      // Takes the angle in radians and converts it to degrees for ValueToCoord; toNewDpi defaults
      // to false, so no DPI division happens unless asked for.
      return ValueToCoord(new PointPolar(Extensions.Extensions.RadToDeg(angle), Amplitude, null), toNewDpi).ToRenderingType();

    }

    /// <summary>
    /// Translates the coordinates from screen pixels to custom units
    /// </summary>
    /// <param name="Coord"></param>
    /// <returns></returns>
    public PointPolar CoordToValue(PointFloat Coord, bool UseDip = true)
    {
      // Without a chart the result is NaN for both parts, since ToPolarCoord reads DPI multipliers
      // from m_Chart.
      if (m_Chart == null)
      {
        return new PointPolar(Double.NaN, Double.NaN, null);
      }

      PointPolar pointRet = new PointPolar();
      double angle_rad;
      double amplitudeRet;
      ToPolarCoord(Coord.X, Coord.Y, m_dGridDiameterMax / 2.0, out angle_rad, out amplitudeRet, UseDip);
      // The angle is stored in radians through m_RadianAngle.
      pointRet.m_RadianAngle = angle_rad;
      pointRet.Amplitude = amplitudeRet;
      return pointRet;

    }

    /// <inheritdoc />
    public void CoordToValue(int x, int y, out double angle, out double amplitude, bool UseDip = true)
    {
      double angleRad;
      ToPolarCoord(x, y, m_dGridDiameterMax / 2.0, out angleRad, out amplitude, UseDip);
      // Unlike the PointFloat overload, this one returns the angle in degrees.
      angle = MathRoutines.RadiansAsDegrees(angleRad);
    }

    /// <summary>
    /// Translates the coordinates from screen pixels to custom units 
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="amplitude"></param>
    internal void ToPolarCoord(double x, double y, double renderedCircularRadius /*radius of the whole circle*/, out double angle, out double amplitude, bool useDip = true)
    {
      // With useDip the input is multiplied by the chart factors rbjaj and rbjak before comparing
      // with the centre; otherwise it is used as given.
      var multiplier = useDip ? new PointFloat(m_Chart.rbjaj, m_Chart.rbjak) : new PointFloat(1.0f, 1.0f);

      const double twoPi = 2.0 * Math.PI;

      double xs = x * multiplier.X - m_centerPoint.X;
      double ys = m_centerPoint.Y - y * multiplier.Y;

      double denominator = Math.Sqrt(xs * xs + ys * ys);
      xs = xs / denominator;
      ys = ys / denominator;


      // Inverse of FromPolarCoord: the screen angle is measured from the rendered angular axis,
      // negated when the axis is reversed.
      angle = Math.Atan2(ys, xs);

      if (m_bReversed)
      {
        angle = -angle + m_dAngularAxisRenderedAngleRad;
      }
      else
      {
        angle = angle - m_dAngularAxisRenderedAngleRad;
      }

      // Angles outside 0..2π are wrapped; for example −π/2 becomes ((−π/2 mod 2π)+2π) mod 2π =
      // 3π/2.
      if (angle < 0.0 || angle > twoPi)
      {
        double mod = twoPi;

        angle = (angle % mod + mod) % mod;
      }

      double renderedRadiusInner = renderedCircularRadius * m_innerCircleRadiusPercentage / 100.0;
      // Here the interval is the pixel span of the ring, not pixels per unit as in FromPolarCoord.
      double renderedRadiusInterval = (renderedCircularRadius - renderedRadiusInner);

      if (m_bAmplitudeReversed)
      {
        amplitude = m_dMaxAmplitude - (denominator - renderedRadiusInner) *
          (m_dMaxAmplitude - m_dMinAmplitude) / renderedRadiusInterval;
      }
      else
      {
        // Example: outer radius 100, inner 10, pointer distance 55, range 0..10 give 0 + 45·10/90
        // = 5, matching the forward mapping.
        amplitude = m_dMinAmplitude + (denominator - renderedRadiusInner) *
          (m_dMaxAmplitude - m_dMinAmplitude) / renderedRadiusInterval;
      }
    }

    /// <inheritdoc />
    public override string ToString()
    {
      return "";
    }

    /// <summary>
    /// Translates unit vector of title according to its values valid in the internal coord.system
    /// </summary>
    /// <param name="pobjTitle"></param>
    /// <returns></returns>
    internal override ElvaRo.RenderingDefinitions.PointFloat GetTitlePosition(BorderedFilledTitle pobjTitle)
    {
      // The title's X holds an angle in radians and Y an amplitude. A sector parent adds its begin
      // angle and, after mapping, its title offset.
      double fTitlePA = pobjTitle.m_pointMouseMoveValuePosition.m_X;
      var sec = pobjTitle.m_Parent as SeriesPolar.Sector;
      if (sec != null)
      {
        fTitlePA += sec.m_dBeginAngle;
      }
      // The position is mapped without the DPI division, and the title's drag offsets are then
      // added in the same pixel space.
      ElvaRo.RenderingDefinitions.PointFloat ptRet = global::ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(ValueToCoord(new PointPolar(Extensions.Extensions.RadToDeg(fTitlePA), pobjTitle.m_pointMouseMoveValuePosition.m_Y, null), false));
      ptRet.X += pobjTitle.m_iDraggedOffsetStartX;
      ptRet.Y += pobjTitle.m_iDraggedOffsetStartY;
      if (sec != null)
      {
        ptRet.X += sec.m_title.m_pointOffset.X;
        ptRet.Y += sec.m_title.m_pointOffset.Y;
      }
      return ptRet;

    }

    internal override AxisRoundBase.AngularGridSettings GetAngularGridSettings()
    {
      // Without a major tick style the defaults are width 1, colour 0 and length 5.
      // AxisLengthFactor is half the inner percentage as a fraction, for example 20 % gives 0.1.
      return new AxisRoundBase.AngularGridSettings { TicksVisible = m_bAngularTicksVisible
        , TickWidth = ((m_majorTickStyle != null)
          ? (m_majorTickStyle.TickMarkWidth)
          : (1))
        , TickColor = ((m_majorTickStyle != null)
        ? ((int)m_majorTickStyle.m_color.ToArgb())
        : (0))
        , TickLength = ((m_majorTickStyle != null)
        ? (m_majorTickStyle.m_iLineLength)
        : (5))
        , AxisLengthFactor = (float)(m_innerCircleRadiusPercentage / 200.0)
        , KeepLabelsInView = true
        , TickAlignment = Alignment.Near};
    }

    /// <summary>
    /// Outer labels need extra space equal to the major tick length, or none when there is no major
    /// tick style.
    /// </summary>
    internal override int GetOuterLabelsExtraSpace()
    {
      if (m_majorTickStyle == null)
      {
        return 0;
      }
      return m_majorTickStyle.m_iLineLength;
    }

    [Description("Range has changed.")]
    public event RangeChangedEventHandler RangeChanged
    {
      // Adds without a lock: the combined delegate is stored only if the field still holds the
      // value read, otherwise the loop retries with the newer value.
      add
      {
        RangeChangedEventHandler handler2;
        RangeChangedEventHandler handler = mRangeChanged;
        do
        {
          handler2 = handler;
          RangeChangedEventHandler value2 = (RangeChangedEventHandler)Delegate.Combine(handler2, value);
          handler = System.Threading.Interlocked.CompareExchange(ref mRangeChanged, value2, handler2);
        } while (handler != handler2);
      }
      remove
      {
        RangeChangedEventHandler handler2;
        RangeChangedEventHandler handler = mRangeChanged;
        do
        {
          handler2 = handler;
          RangeChangedEventHandler value2 = (RangeChangedEventHandler)Delegate.Remove(handler2, value);
          handler = System.Threading.Interlocked.CompareExchange(ref mRangeChanged, value2, handler2);
        } while (handler != handler2);
      }
    }

    /// <summary>
    /// Event to format amplitude as a custom string.
    /// </summary>
    [Description("Event to format amplitude as a custom string.")]
    public event SupplyCustomAmplitudeStringEventHandler SupplyCustomAmplitudeString;

    /// <summary>
    /// Raises a change with flag 1024 only when the margin actually changed.
    /// </summary>
    [Description("Inner margin between this and the next axis.")]
    public int MarginInner { get { return m_iMarginInner; } set { if (SetMarginOuter(value)) { OnPropertyChanged(this, this, 1024, null); } } }

    [Description("Allow axis scrolling by user.")]
    public bool AllowScrolling
    {
      get { return m_bAllowMouseScrolling; }
      // Flag 0 is passed here, unlike the 1024 used by range and layout setters, since scrolling
      // permission only affects interaction.
      set { m_bAllowMouseScrolling = value; OnPropertyChanged(this, this, 0, ""); }
    }

    [Description("Angular axis is reversed.")]
    public bool AngularReversed
    {
      get { return m_bReversed; }
      // Reversal flips both the forward and inverse angle mapping and the drag direction.
      set { m_bReversed = value; OnPropertyChanged(this, this, 1024, null); }
    }

    [Description("Amplitude axis is reversed.")]
    public bool AmplitudeReversed
    {
      get { return m_bAmplitudeReversed; }
      set { m_bAmplitudeReversed = value; OnPropertyChanged(this, this, 1024, null); }
    }

    /// <summary>
    /// Clamps min to at most max − cdMinRange; for example 12 with max 10 gives 10 − cdMinRange.
    /// </summary>
    [Description("Minimum axis value.")]
    public double MinAmplitude
    {
      get { return m_dMinAmplitude; }
      set
      {
        if (value <= (m_dMaxAmplitude - cdMinRange))
        {
          m_dMinAmplitude = value;
        }
        else
        {
          m_dMinAmplitude = m_dMaxAmplitude - cdMinRange;
        }

        if (m_bKeepDivCount)
        {
          // Example with count 5 on range 0..10: magnitude 2. With the count not kept and
          // magnitude 2 on range 0..7, the count becomes (int)3.5 = 3.
          m_dMajorDivMagnitude = (m_dMaxAmplitude - m_dMinAmplitude) / m_iGridDivCount;
        }
        else
        {
          m_iGridDivCount = (int)((m_dMaxAmplitude - m_dMinAmplitude) / m_dMajorDivMagnitude);
        }
        // check if computer should not autoresize to fit data
        {
          // RangeChanged fires before the series are notified, and a cancel from a handler adds
          // bit 0x8000 to the change flag.
          bool autoResizeCanceled = false;
          OnRangeChanged(ref autoResizeCanceled);
          uint retFlag2 = 1024;
          if (autoResizeCanceled)
          {
            retFlag2 |= 0x00008000;
          }
          ScaleChanged();
          OnPropertyChanged(this, this, retFlag2, "");
        }
      }
    }

    [Description("Inner circle radius as percentage of full circle.")]
    public int InnerCircleRadiusPercentage
    {
      get { return m_innerCircleRadiusPercentage; }
      set
      {
        const int zero = 0;
        // Clamped to 0..100, so −5 becomes 0 and 150 becomes 100.
        int tmp = zero <= value ? value : zero;
        const int oneHundred = 100;
        tmp = oneHundred < tmp ? oneHundred : tmp;
        m_innerCircleRadiusPercentage = tmp;

        ScaleChanged();
        OnPropertyChanged(this, this, 1024, "");
      }
    }

    [Description("Maximum axis value.")]
    public double MaxAmplitude
    {
      get { return m_dMaxAmplitude; }
      set
      {
        // Mirrors MinAmplitude: max stays at least min + cdMinRange, then divisions are recomputed
        // and the same notifications fire.
        if (value >= (m_dMinAmplitude + cdMinRange))
        {
          m_dMaxAmplitude = value;
        }
        else
        {
          m_dMaxAmplitude = m_dMinAmplitude + cdMinRange;
        }

        if (m_bKeepDivCount)
        {
          m_dMajorDivMagnitude = (m_dMaxAmplitude - m_dMinAmplitude) / m_iGridDivCount;
        }
        else
        {
          m_iGridDivCount = (int)((m_dMaxAmplitude - m_dMinAmplitude) / m_dMajorDivMagnitude);
        }
        // check if computer should not autoresize to fit data
        {
          bool autoResizeCanceled = false;
          OnRangeChanged(ref autoResizeCanceled);
          uint retFlag2 = 1024;
          if (autoResizeCanceled)
          {
            retFlag2 |= 0x00008000;
          }
          ScaleChanged();
          OnPropertyChanged(this, this, retFlag2, "");
        }
      }
    }

    [Description("Major division ticks style.")]
    public AxisTickStyleRound MajorDivTickStyle
    {
      get { return m_majorTickStyle; }
      set
      {
        // Replacing the style drops cached tick graphics before the change is raised.
        SetMajorDivTickStyle(value);
        OnPropertyChanged(this, this, 1024, "");
      }
    }

    [Description("Minor division ticks style.")]
    public AxisTickStyleRound MinorDivTickStyle
    {
      get { return m_minorTickStyle; }
      set
      {
        SetMinorDivTickStyle(value);
        OnPropertyChanged(this, this, 1024, "");
      }
    }

    [Description("Minor division count.")]
    public int MinorDivCount
    {
      get { return m_iMinorDivCount; }
      set
      {
        // Values below 1 are ignored without notice.
        if (value > 0)
        {
          m_iMinorDivCount = value;
          OnPropertyChanged(this, this, 1024, "");
        }
      }
    }

    [Description("Major tick interval (units / div).")]
    public double MajorDiv
    {
      get { return m_dMajorDivMagnitude; }
      set
      {
        // Zero or negative input becomes 0.0001.
        if (value <= 0)
        {
          value = 0.0001;
        }

        var prevMajorDivMagnitude = m_dMajorDivMagnitude;
        m_dMajorDivMagnitude = value;



        if (m_bKeepDivCount)
        {
          // When the count is kept, both ends scale by the new/old ratio. Example: previous 2, new
          // 4, range 0..10, count 5 give max 20, then MinAmplitude gets 0 and recomputes magnitude
          // (20−0)/5 = 4, raising the range notifications.
          m_dMaxAmplitude = m_dMajorDivMagnitude / prevMajorDivMagnitude * m_dMaxAmplitude;
          MinAmplitude = (m_dMajorDivMagnitude / prevMajorDivMagnitude) * m_dMinAmplitude;
        }
        else
        {
          // When the count is not kept, the range stays and only the count is recomputed,
          // truncated to an integer.
          m_iGridDivCount = (int)((m_dMaxAmplitude - m_dMinAmplitude) / m_dMajorDivMagnitude);
          OnPropertyChanged(this, this, 1024, "");
        }

      }
    }

    [Description("Major division count.")]
    public int MajorDivCount
    {
      get { return m_iGridDivCount; }
      set
      {
        if (value > 0)
        {
          m_iGridDivCount = value;
          // Example: count 4 on range 0..10 gives magnitude 2.5.
          m_dMajorDivMagnitude = (m_dMaxAmplitude - m_dMinAmplitude) / value;
          OnPropertyChanged(this, this, 1024, "");
        }
      }
    }

    [Description("Axis' angle offset from original estimate.")]
    public double AngleOrigin
    {
      get { return m_dAngleOriginUI; }
      set
      {
        // The degree value is stored as given; only the radian copy is wrapped, by one turn and
        // only outside ±2π. For example 450° gives 7.85 rad, which becomes 1.57 rad.
        m_dAngleOriginUI = value;
        mangleOriginRad = MathRoutines.DegreesAsRadians(value);
        if (mangleOriginRad < -2 * Math.PI)
        {
          mangleOriginRad += 2 * Math.PI;
        }
        else if (2 * Math.PI < mangleOriginRad)
        {
          mangleOriginRad -= 2 * Math.PI;
        }

        // Series are told about the change before the rendered angles are recomputed.
        ScaleChanged();
        recomputeRenderedAngles();
        OnPropertyChanged(this, this, 1024, null);
      }
    }

    [Description("Amplitude axis angle.")]
    public double AmplitudeAxisAngle
    {
      get { return m_dAmplitudeAxisDeltaAngleUI; }
      set
      {
        m_dAmplitudeAxisDeltaAngleUI = value;
        // Converted and wrapped like AngleOrigin, then combined by recomputeRenderedAngles
        // according to AmplitudeAxisAngleType.
        mrenderedAmpltLabelAngleRad = MathRoutines.DegreesAsRadians(value);
        if (mrenderedAmpltLabelAngleRad < -2 * Math.PI)
        {
          mrenderedAmpltLabelAngleRad += 2 * Math.PI;
        }
        else if (2 * Math.PI < mrenderedAmpltLabelAngleRad)
        {
          mrenderedAmpltLabelAngleRad -= 2 * Math.PI;
        }

        ScaleChanged();
        recomputeRenderedAngles();
        OnPropertyChanged(this, this, 1024, null);
      }
    }

    [Description("Amplitude axis angle type")]
    public AxisAngleType AmplitudeAxisAngleType
    {
      get { return m_eAmplitudeAxisAngleType; }
      set
      {
        // Absolute makes the amplitude axis angle ignore origin and start angle; other types add
        // them.
        m_eAmplitudeAxisAngleType = value;

        recomputeRenderedAngles();
        OnPropertyChanged(this, this, 1024, null);
      }
    }

    [Description("Grid at major divisions.")]
    public GridOptionsRound MajorGrid { get { return m_majorGrid; } set { SetMajorGrid(value); OnPropertyChanged(this, this, 1024, ""); } }

    [Description("Grid at minor divisions.")]
    public GridOptionsRound MinorGrid { get { return m_minorGrid; } set { SetMinorGrid(value); OnPropertyChanged(this, this, 1024, ""); } }

    /// <summary>
    /// Also enables the axis label and title hit test used to start axis drags.
    /// </summary>
    [Description("Show amplitude axis.")]
    public bool AmplitudeAxisLineVisible { get { return m_bDiamAxisLineVisible; } set { m_bDiamAxisLineVisible = value; OnPropertyChanged(this, this, 0, ""); } }

    [Description("Amplitude labels visible.")]
    public bool AmplitudeLabelsVisible
    {
      get { return m_bAmplitudeLabelsVisible; }
      set
      {
        m_bAmplitudeLabelsVisible = value;
        OnPropertyChanged(this, this, 1024, "");
      }
    }

    [Description("Enable axis scrolling or scaling snaps to divisions.")]
    public bool DragSnapToDiv
    {
      get { return m_bMouseDragSnapToDiv; }
      set
      {
        m_bMouseDragSnapToDiv = value;
        // Snapping needs a fixed division magnitude, so turning it on also turns off
        // KeepDivCountOnRangeChange. Setting that to false does not cascade back.
        if (m_bMouseDragSnapToDiv)
        {
          KeepDivCountOnRangeChange = false;
        }
        OnPropertyChanged(this, this, 0, "");
      }
    }

    [Description("Keeps division count instead of division magnitude, when axis min or max is changed.")]
    public bool KeepDivCountOnRangeChange
    {
      get { return m_bKeepDivCount; }
      set
      {
        m_bKeepDivCount = value;
        // Turning this on disables drag snapping; the two setters keep at most one of the flags
        // true.
        if (m_bKeepDivCount)
        {
          DragSnapToDiv = false;
        }

        OnPropertyChanged(this, this, 1024, "");
      }
    }

    [Description("Defines if the axis shares the same space with the previous axis.")]
    public bool UsePreviousAxisDiameter
    {
      get { return m_bUsePrevAxisDiam; }
      // Raises a change only when SetUsePreviousAxisDiameter reports a real change.
      set { if (SetUsePreviousAxisDiameter(value)) { OnPropertyChanged(this, this, 1024, ""); } }
    }

    [Description("Defines if the angular axis ticks are shown or not.")]
    public bool AngularTicksVisible
    {
      get { return m_bAngularTicksVisible; }
      // Raises a change with flag 0 only when the visibility actually changed.
      set { if (SetAngularTicksVisible(value)) { OnPropertyChanged(this, this, 0, ""); } }
    }

    [Description("Offset of the axis labels angle.")]
    public double AmplitudeLabelsAngle
    {
      get { return m_dAmplitudeLabelsAngle; }
      set
      {
        // Raises a change with flag 0 only on a real change; the angle is stored in
        // m_dAmplitudeLabelsAngle as given.
        if (SetAmplitudeLabelsAngle(value))
        {
          OnPropertyChanged(this, this, 0, "");
        }
      }
    }
  }

}
