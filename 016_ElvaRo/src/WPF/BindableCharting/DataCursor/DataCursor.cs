/*
 * Holds the settings of a chart cursor that follows the mouse and draws a haircross, a tracking
 * point, labels and a rotated result table for the nearest data. Each public property is a WPF
 * dependency property whose change callback copies the value into an internal m_ field and
 * invalidates the chart, and the update and render code reads only those fields. A caller passes
 * the mouse position to UpdateRenderingData, which clears the result table, limits the search to
 * the graph area and records in m_bCursorPointFound whether a point was found. Render draws only
 * while that flag is set. The point search, the draw-data builders and several render hooks are
 * virtual, and some are empty here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using BorderType = ElvaRo.RenderingDefinitions.BorderType;
using Direction = ElvaRo.RenderingDefinitions.Direction;
using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;

namespace ElvaRo.WPF.BindableCharting.DataCursor {
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    using Alignment = ElvaRo.RenderingDefinitions.Alignment;
  /// <summary>
  /// Marked serializable, so the NonSerialized fields below (shared font, draw data, table
  /// rectangle, found flag) are restored in OnDeserialized or rebuilt on the next update.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
  public class DataCursor : ChartNode {
    /// <summary>
    /// Internal copies of the dependency property values, kept in step by the change callbacks so
    /// that update and render code can read plain fields.
    /// </summary>
    internal bool m_bSnapToNearestDataPoint;
    internal bool m_bShowLabels;
    internal bool m_bShowTrackingPoint;
    internal bool m_bShowHaircross;
    internal bool m_bShowResultTable;
    internal bool m_bShowColorIndicator;
    internal bool m_bShowTag;
    internal string m_strTag;

    internal bool m_bTrackSeries = true;

    /// <summary>
    /// Owned style objects: Dispose releases them, and the Set methods dispose the old object when
    /// a different instance replaces it.
    /// </summary>
    internal PointShapeStyle m_trackingPointStyle;
    internal Border m_labelBorderStyle;
    internal Fill m_labelFill;
    internal WpfFont m_labelFont;
    /// <summary>
    /// Master switch: IsVisible returns false while this is false, whatever the Show flags say.
    /// Construct does not set it, so it starts false, which matches the Visible property's default.
    /// </summary>
    internal bool m_bVisible;
    internal bool m_bRealtimeTracking;

    /// <summary>
    /// Result table model; Construct creates it, and Render reads its rows, border, padding, fonts
    /// and rotation.
    /// </summary>
    internal ResultTable m_results;
    [NonSerialized]
    internal SharedFont m_labelFontShared;
    [NonSerialized]
    internal DrawData m_ddHaircross;
    [NonSerialized]
    internal DrawData m_ddPoint;
    internal double m_dPixelToleranceForTracking = 20;
    [NonSerialized]
    RectangleRD m_rectResultTable;
    [NonSerialized]
    internal bool m_bCursorPointFound;


    /// <summary>
    /// Builds a cursor with no owner and the same defaults as the owner overload.
    /// </summary>
    public DataCursor() : this(null)
    {
    }
    public DataCursor(IChartNode owner) : base(owner) {
      Construct();
    }

    /// <summary>
    /// Creates the default styles and flags, then pushes the flag and object values into the
    /// dependency properties. Snap-to-point, real-time tracking and Visible keep the field default
    /// false, which equals their registered defaults.
    /// </summary>
    private void Construct() {
      m_trackingPointStyle = new PointShapeStyle(this, Shape.Rectangle, DefaultColors.DataCursorFill1, DefaultColors.DataCursorFill2, DefaultColors.DataCursorFill3, DefaultColors.DataCursorBorder, 10.0, 10.0, 1.0, 45, 1.0, GradientFillPoint.Solid, Direction.None, null);
      m_labelBorderStyle = new Border(this);
      m_labelBorderStyle.m_color1UI = DefaultColors.DataCursorBorder;
      // The rendering color is derived from the UI color, so both hold the same value.
      m_labelBorderStyle.m_color1 = m_labelBorderStyle.m_color1UI.ToColorRD();
      m_labelBorderStyle.m_dWidth = 2.0;
      // The shared font is made first and the platform font is derived from it, so m_labelFont and
      // m_labelFontShared start out describing one font.
      m_labelFontShared = DefaultFonts.Create(FontUsage.DataCursorLabel);
      m_labelFont = m_labelFontShared.ToPlatFont(this);
      m_labelFill = new Fill(this);
      m_labelFill.m_colorUI = DefaultColors.DataCursorLabelFill1;
      m_labelFill.m_color = m_labelFill.m_colorUI.ToColorRD();


      m_bShowHaircross = true;
      m_bShowLabels = true;
      m_bShowResultTable = true;
      m_bShowTrackingPoint = true;
      m_bShowColorIndicator = true;
      m_bShowTag = false;
      // Default tag name matches the strTag property's registered default.
      m_strTag = "Tag";

      // The table must exist before UpdateBindableProperties, which pushes it into the Results
      // property.
      m_results = new ResultTable(this);
      UpdateBindableProperties();
    }

    #region Basic Properties

    /// <summary>
    /// As with every property in this region, the value is stored in the dependency property, and
    /// its change callback copies it into the matching m_ field. When this is true,
    /// UpdateRenderingData passes the flag on to the point search.
    /// </summary>
    [Description("Gets and sets if cursor is snapped to the nearest data point. This is a dependency property.")]
    public bool SnapToNearestDataPoint
    {
      get { return (bool)GetValue(SnapToNearestDataPointProperty); }
      set { SetValue(SnapToNearestDataPointProperty, value); }
    }
    [Description("Increases performance in real-time applications by updating the cursor less frequently. This is a dependency property.")]
    public bool RealTimeTracking
    {
      get { return (bool)GetValue(RealTimeTrackingProperty); }
      set { SetValue(RealTimeTrackingProperty, value); }
    }
    [Description("Gets and sets if the axis labels are shown. This is a dependency property.")]
    public bool ShowLabels
    {
      get { return (bool)GetValue(ShowLabelsProperty); }
      set { SetValue(ShowLabelsProperty, value); }
    }

    [Description("Gets and sets if the Color Indicator is shown above the result table. This is a dependency property.")]
    public bool ShowColorIndicator
    {
      get { return (bool)GetValue(ShowColorIndicatorProperty); }
      set { SetValue(ShowColorIndicatorProperty, value); }
    }

    /// <summary>
    /// Counts towards IsVisible; the field name itself comes from strTag.
    /// </summary>
    [Description("Gets and sets if tag field is shown in the result table. This is a dependency property.")]
    public bool ShowTag
    {
      get { return (bool)GetValue(ShowTagProperty); }
      set { SetValue(ShowTagProperty, value); }
    }

    [Description("Gets and sets the tag field name shown in the result table if ShowTag is enabled. This is a dependency property.")]
    public string strTag
    {
      get { return (string)GetValue(strTagProperty); }
      set { SetValue(strTagProperty, value); }
    }

    [Description("Gets and sets if tracking point is shown. This is a dependency property.")]
    public bool ShowTrackingPoint
    {
      get { return (bool)GetValue(ShowTrackingPointProperty); }
      set { SetValue(ShowTrackingPointProperty, value); }
    }

    [Description("Gets and sets if haircross lines are shown. This is a dependency property.")]
    public bool ShowHaircrossLines
    {
      get { return (bool)GetValue(ShowHaircrossLinesProperty); }
      set { SetValue(ShowHaircrossLinesProperty, value); }
    }

    /// <summary>
    /// Render also needs at least one series in the table before it draws anything.
    /// </summary>
    [Description("Gets and sets if the result table is shown. This is a dependency property.")]
    public bool ShowResultTable
    {
      get { return (bool)GetValue(ShowResultTableProperty); }
      set { SetValue(ShowResultTableProperty, value); }
    }

    [Description("Gets and sets Label font. This is a dependency property.")]
    public WpfFont LabelFont
    {
      get { return (WpfFont)GetValue(LabelFontProperty); }
      set { SetValue(LabelFontProperty, value); }
    }

    [Description("Gets and sets the result table properties. This is a dependency property.")]
    public ResultTable Results
    {
      get { return (ResultTable)GetValue(ResultsProperty); }
      set { SetValue(ResultsProperty, value); }
    }

    /// <summary>
    /// Default false, so the cursor reports itself invisible until this is set.
    /// </summary>
    [Description("Gets and sets the data cursor's visible state. This is a dependency property.")]
    public bool Visible
    {
      get { return (bool)GetValue(VisibleProperty); }
      set { SetValue(VisibleProperty, value); }
    }
    #endregion




    /// <summary>
    /// The |= keeps a change reported by either side, so a true result from the base is not lost
    /// when the table reports false.
    /// </summary>
    internal override bool SetSubNodeOwners(IChartNodeInt ownerNode) {
      bool bChanges = base.SetSubNodeOwners(ownerNode);
      if (m_results != null) {
        bChanges |= m_results.SetSubNodeOwners(this);
      }
      return bChanges;
    }

    /// <summary>
    /// Copies field values into the dependency properties with SetCurrentValue, which leaves
    /// existing bindings in place. Each change callback returns early when the incoming value
    /// equals its field, so these echoes neither replace the fields nor invalidate the chart again.
    /// </summary>
    private void UpdateBindableProperties() {
      SetCurrentValue(LabelFontProperty, m_labelFont);
      SetCurrentValue(ShowHaircrossLinesProperty, m_bShowHaircross);
      SetCurrentValue(ShowLabelsProperty, m_bShowLabels);
      SetCurrentValue(ShowColorIndicatorProperty, m_bShowColorIndicator);
      SetCurrentValue(ShowResultTableProperty, m_bShowResultTable);
      SetCurrentValue(ShowTrackingPointProperty, m_bShowTrackingPoint);
      SetCurrentValue(ShowTagProperty, m_bShowTag);
      SetCurrentValue(strTagProperty, m_strTag);
      SetCurrentValue(ResultsProperty, m_results);
    }

    /// <summary>
    /// Empty here; an overriding class can release its own cursor items.
    /// </summary>
    internal virtual void DisposeDataCursorItems(bool disposing) {
    }

    /// <summary>
    /// Fill of the color strip above each series title in Render; white unless overridden.
    /// </summary>
    internal virtual ColorRD GetLabelFillColor(ChartNode series) {
      return ColorRD.White;
    }
    /// <summary>
    /// Text color of a series' title and rows when the table is set to use series title colors;
    /// black unless overridden.
    /// </summary>
    internal virtual ColorRD GetLabelColor(ChartNode series) {
      return ColorRD.Black;
    }

    /// <summary>
    /// Empty here; Render calls it when ShowLabels is set.
    /// </summary>
    internal virtual void RenderLabels(IRenderingEngine engine) {
    }
    /// <summary>
    /// Haircross and point draw data are disposed and cleared only for EngineChanged, and the
    /// Update...DD methods rebuild them. The result table receives every reason.
    /// </summary>
    internal virtual void FreeDrawData(FreeDrawDataReason reason) {
      if (reason == FreeDrawDataReason.EngineChanged) {
        m_ddHaircross.NullSafeDispose();
        m_ddPoint.NullSafeDispose();
        m_ddHaircross = null;
        m_ddPoint = null;
      }
      if (m_results != null) {
        m_results.FreeDrawData(reason);
      }
    }

    /// <summary>
    /// Takes ownership of the new style. The old style is disposed unless it is the same instance,
    /// so passing the current style back keeps it alive. Passing null leaves the field null.
    /// </summary>
    internal void SetTrackingPointStyle(PointShapeStyle value) {
        if (m_trackingPointStyle != null && (m_trackingPointStyle != value)) {
        m_trackingPointStyle.Dispose();
      }
      m_trackingPointStyle = value;
    }
    /// <summary>
    /// Same replace-and-dispose rule as SetTrackingPointStyle.
    /// </summary>
    void SetLabelBorder(Border value) {
            if (m_labelBorderStyle != null && (m_labelBorderStyle != value)) {
        m_labelBorderStyle.Dispose();
      }
      m_labelBorderStyle = value;
    }
    void SetLabelFill(Fill value) {
            if (m_labelFill != null && (m_labelFill != value)) {
        m_labelFill.Dispose();
      }
      m_labelFill = value;
    }
    /// <summary>
    /// Besides the dispose rule, rebuilds m_labelFontShared from the new font, or clears it for
    /// null, so the two fields never describe different fonts.
    /// </summary>
    void SetLabelFont(WpfFont value) {
            if (m_labelFont != null && (m_labelFont != value)) {
        m_labelFont.Dispose();
      }
      m_labelFont = value;
      if (m_labelFont != null) {
        m_labelFontShared = m_labelFont.ToSharedFont();
      } else {
        m_labelFontShared = null;
      }
    }

    void SetResults(ResultTable value) {
            if (m_results != null && (m_results != value)) {
        m_results.Dispose();
      }
      m_results = value;
    }

    /// <summary>
    /// Hands one series' title, row label and values to the result table for Render to draw;
    /// m_results is dereferenced, so it has to be set.
    /// </summary>
    internal void RefreshResultTableData(ChartNode series, string seriesTitle, string label, List<string> values) {
      m_results.RefreshData(series, seriesTitle, label, values);
    }

    /// <summary>
    /// Needs m_bVisible and at least one enabled part; for example, Visible true with every Show
    /// flag false gives false.
    /// </summary>
    internal bool IsVisible() {
      return (m_bShowLabels || m_bShowHaircross || m_bShowResultTable || m_bShowTrackingPoint || m_bShowColorIndicator || m_bShowTag) && m_bVisible;
    }

    /// <summary>
    /// Empty here, which leaves m_ddHaircross untouched.
    /// </summary>
    internal virtual void UpdateHaircrossDD(IRenderingEngine engine, PointFloat closestScreenPos) {
    }
    /// <summary>
    /// Rebuilds the tracking point draw data at closestScreenPos. A hidden point, or a Bitmap shape
    /// without an image, clears the draw data and stops.
    /// </summary>
    internal virtual void UpdateTrackingPointDD(IRenderingEngine engine, PointFloat closestScreenPos) {
      if (!m_bShowTrackingPoint ||
          (m_trackingPointStyle.BitmapImage == null && m_trackingPointStyle.m_enumShape == Shape.Bitmap)) {
        m_ddPoint.NullSafeDispose();
        m_ddPoint = null;
        return;
      }
      // For a bitmap shape the texture is recreated when its handle is below -1 or the engine
      // reports it disposed. The old draw data is dropped first so that it is rebuilt around the
      // new texture.
      if (m_trackingPointStyle.m_enumShape == Shape.Bitmap) {
        if (-1 > m_trackingPointStyle.m_texture || engine.IsTextureDisposed(m_trackingPointStyle.m_texture)) {
          m_ddPoint.NullSafeDispose();
          m_ddPoint = null;
          m_trackingPointStyle.m_texture = engine.CreateTexture(m_trackingPointStyle.m_bitmapData, m_trackingPointStyle.m_iBitmapAlphaLevel);
        }
      } else {
        // For other shapes, a handle of 0 or more means a texture is still held; it is released
        // along with the draw data before rebuilding.
        if (0 <= m_trackingPointStyle.m_texture) {
          m_trackingPointStyle.DisposeTextures();
          m_ddPoint.NullSafeDispose();
          m_ddPoint = null;
        }
      }
      // m_ddPoint is passed by ref, so the engine can fill an empty slot or update the existing
      // draw data for the single point.
      PointShapeData shapeStyle = m_trackingPointStyle.ToPointShapeData();
      engine.MakeShapeListDrawData(ref m_ddPoint, new[]{ closestScreenPos }, shapeStyle, false, false,
                                   null, PointColoringTarget.Off);
    }

    /// <summary>
    /// Measures the result table and places it at the cursor. When the table is hidden it does
    /// nothing, and m_rectResultTable keeps its last value.
    /// </summary>
    internal virtual void UpdateResultTableDD(IRenderingEngine engine, PointFloat closestScreenPos) {
      if (!m_bShowResultTable) {
        return;
      }
      // Owner links are set before CalculateSize, and m_size is read only after it.
      m_results.SetSubNodeOwners(this);
      m_results.CalculateSize(engine);
      SizeFloat size = m_results.m_size.ToRenderingType();
      // For example, cursor (300, 200) with a 120 x 80 table gives X 300, Y 120, width 120, height
      // 80.
      m_rectResultTable = new RectangleRD(closestScreenPos.X, closestScreenPos.Y - size.Height, size.Width, size.Height);
    }

    /// <summary>
    /// Search hook that returns the screen position of the found point, or a point with NaN X when
    /// there is none. Here it returns the default point, whose X is 0.
    /// </summary>
    internal virtual PointFloat UpdateRenderingData(IRenderingEngine engine, PointFloat location, bool snapToNearestDataPoint) {
      return default;
    }

    /// <summary>
    /// Entry point for each mouse position; returns at once when there is no chart.
    /// </summary>
    internal virtual void UpdateRenderingData(IRenderingEngine engine, PointFloat location) {
      if (m_chart==null)
      {
        return;
      }
      // Graph area built from the left and top margins and the graph size. Both the mouse position
      // and the found point must fall inside it.
      RectangleRD rectValidMouseArea = new RectangleRD(m_chart.m_iMarginLeft, m_chart.m_iMarginTop,
                                                 m_chart.GraphWidth, m_chart.GraphHeight);
      // Cleared before the bounds test, so a mouse outside the graph leaves an empty table.
      m_results.ClearData();
      if (!rectValidMouseArea.Contains(location)) {
        m_bCursorPointFound = false;
        return;
      }
      // A NaN X from the search means no point, and a found point outside the graph area is also
      // rejected.
      PointFloat pfRes = UpdateRenderingData(engine, location, m_bSnapToNearestDataPoint);
      m_bCursorPointFound = !Single.IsNaN(pfRes.X);
      if (m_bCursorPointFound && !rectValidMouseArea.Contains(pfRes)) {
        m_bCursorPointFound = false;
        return;
      }
    }

    /// <summary>
    /// A 4 x 4 buffer reused across calls: one row per placement of the table, each holding that
    /// placement's four rotated corners.
    /// </summary>
    PointFloat[][] m_aRotatingCornerCandidates;
    /// <summary>
    /// Chooses a placement of the rotated result table that fits in the plot area. Placement 0
    /// keeps the rectangle as given; 1 moves it by (+width, +height), 2 by (-width, +height) and 3
    /// by (-width, 0). Each placement is rotated about a corner of the original rectangle (LBC,
    /// Location, RTC, RBC in turn). The first placement whose four corners all lie strictly inside
    /// the limits wins: its anchor fraction goes to pfAnchor, and a 4-pixel shift away from the
    /// cursor is returned. pfRotateOrigin is always LBC, and the rectangle itself is not changed.
    /// </summary>
    private PointFloat CalculateAnchorAndRotationOrigin(double rotateAngleAsRads, ref RectangleRD rectResultTable,
                                                    out PointFloat pfAnchor, out PointFloat pfRotateOrigin) {
      // The right and bottom limits stop 2 pixels inside the right and bottom margins; the left
      // and top limits tested below stop 1 pixel inside.
      float xmax = m_chart.m_iClientSizeW - m_chart.m_iMarginRight - 2.0F;
      float ymax = m_chart.m_iClientSizeH - m_chart.m_iMarginBottom - 2.0F;
      if (m_aRotatingCornerCandidates == null) {
        m_aRotatingCornerCandidates = new[]
          {
              new PointFloat[4], new PointFloat[4],
              new PointFloat[4], new PointFloat[4],
          };
      }
      m_aRotatingCornerCandidates[0][0] = AxisRoundBase.RotateAround(rectResultTable.LBC(), rectResultTable.Location, rotateAngleAsRads);
      m_aRotatingCornerCandidates[0][1] = AxisRoundBase.RotateAround(rectResultTable.LBC(), rectResultTable.RTC(), rotateAngleAsRads);
      m_aRotatingCornerCandidates[0][2] = AxisRoundBase.RotateAround(rectResultTable.LBC(), rectResultTable.RBC(), rotateAngleAsRads);
      m_aRotatingCornerCandidates[0][3] = AxisRoundBase.RotateAround(rectResultTable.LBC(), rectResultTable.LBC(), rotateAngleAsRads);

      m_aRotatingCornerCandidates[1][0] = AxisRoundBase.RotateAround(rectResultTable.Location, rectResultTable.Location + new PointFloat(rectResultTable.Width, rectResultTable.Height), rotateAngleAsRads);
      m_aRotatingCornerCandidates[1][1] = AxisRoundBase.RotateAround(rectResultTable.Location, rectResultTable.RTC() + new PointFloat(rectResultTable.Width, rectResultTable.Height), rotateAngleAsRads);
      m_aRotatingCornerCandidates[1][2] = AxisRoundBase.RotateAround(rectResultTable.Location, rectResultTable.RBC() + new PointFloat(rectResultTable.Width, rectResultTable.Height), rotateAngleAsRads);
      m_aRotatingCornerCandidates[1][3] = AxisRoundBase.RotateAround(rectResultTable.Location, rectResultTable.LBC() + new PointFloat(rectResultTable.Width, rectResultTable.Height), rotateAngleAsRads);

      m_aRotatingCornerCandidates[2][0] = AxisRoundBase.RotateAround(rectResultTable.RTC(), rectResultTable.Location + new PointFloat(-rectResultTable.Width, rectResultTable.Height), rotateAngleAsRads);
      m_aRotatingCornerCandidates[2][1] = AxisRoundBase.RotateAround(rectResultTable.RTC(), rectResultTable.RTC() + new PointFloat(-rectResultTable.Width, rectResultTable.Height), rotateAngleAsRads);
      m_aRotatingCornerCandidates[2][2] = AxisRoundBase.RotateAround(rectResultTable.RTC(), rectResultTable.RBC() + new PointFloat(-rectResultTable.Width, rectResultTable.Height), rotateAngleAsRads);
      m_aRotatingCornerCandidates[2][3] = AxisRoundBase.RotateAround(rectResultTable.RTC(), rectResultTable.LBC() + new PointFloat(-rectResultTable.Width, rectResultTable.Height), rotateAngleAsRads);

      m_aRotatingCornerCandidates[3][0] = AxisRoundBase.RotateAround(rectResultTable.RBC(), rectResultTable.Location + new PointFloat(-rectResultTable.Width, 0f), rotateAngleAsRads);
      m_aRotatingCornerCandidates[3][1] = AxisRoundBase.RotateAround(rectResultTable.RBC(), rectResultTable.RTC() + new PointFloat(-rectResultTable.Width, 0f), rotateAngleAsRads);
      m_aRotatingCornerCandidates[3][2] = AxisRoundBase.RotateAround(rectResultTable.RBC(), rectResultTable.RBC() + new PointFloat(-rectResultTable.Width, 0f), rotateAngleAsRads);
      m_aRotatingCornerCandidates[3][3] = AxisRoundBase.RotateAround(rectResultTable.RBC(), rectResultTable.LBC() + new PointFloat(-rectResultTable.Width, 0f), rotateAngleAsRads);
      float shiftDistance = 4f;
      // Counts corners inside the limits and stops at the first one outside, so nClock reaches 4
      // only when all four fit.
      for (int nCornerIndex = 0; nCornerIndex < m_aRotatingCornerCandidates.Length; nCornerIndex++) {
        PointFloat[] aSingleCorner = m_aRotatingCornerCandidates[nCornerIndex];
        int nClock = 0;
        for (int nPoint = 0; nPoint < aSingleCorner.Length; nPoint++) {
          if (((m_chart.m_iMarginLeft + 1f) < aSingleCorner[nPoint].X) && (aSingleCorner[nPoint].X < xmax) &&
            ((m_chart.m_iMarginTop + 1f) < aSingleCorner[nPoint].Y) && (aSingleCorner[nPoint].Y < ymax)) {
          } else {
            break;
          }
          nClock++;
        }
        // For example, if placement 2 is the first to fit, the result is anchor (1, 0) with shift
        // (-4, +4).
        if (nClock == 4) {
          PointFloat shift;
          switch (nCornerIndex) {
            case 0:
            // The default label shares placement 0's values; the index only runs from 0 to 3.
            default:
              pfAnchor = new PointFloat(0f, 1f);
              shift = new PointFloat(shiftDistance, -shiftDistance);
              break;
            case 1:
              pfAnchor = new PointFloat(0f, 0f);
              shift = new PointFloat(shiftDistance, shiftDistance);
              break;
            case 2:
              pfAnchor = new PointFloat(1f, 0f);
              shift = new PointFloat(-shiftDistance, shiftDistance);
              break;
            case 3:
              pfAnchor = new PointFloat(1f, 1f);
              shift = new PointFloat(-shiftDistance, -shiftDistance);
              break;
          }
          pfRotateOrigin = rectResultTable.LBC();
          return shift;
        }
      }
      // When no placement fits, anchor (1, 1) is used with shift (+4, -4).
      pfAnchor = new PointFloat(1f, 1f);
      pfRotateOrigin = rectResultTable.LBC();
      return new PointFloat(shiftDistance, -shiftDistance);
    }
    internal virtual void RenderHaircross(IRenderingEngine engine) {
    }
    /// <summary>
    /// Draws the draw data last built by UpdateTrackingPointDD.
    /// </summary>
    internal virtual void RenderTrackingPoint(IRenderingEngine engine) {
      engine.DrawWithDrawData(m_ddPoint);
    }

    /// <summary>
    /// Draws the enabled parts in the order haircross, tracking point, labels, result table, once a
    /// point has been found. The table is drawn only when it holds at least one series. Each of its
    /// positions is laid out unrotated, rotated about the chosen origin, then moved by the
    /// placement shift.
    /// </summary>
    internal virtual void Render(IRenderingEngine engine) {
      if (!m_bCursorPointFound) {
        return;
      }
      if (m_bShowHaircross) {
        RenderHaircross(engine);
      }
      if (m_bShowTrackingPoint) {
        RenderTrackingPoint(engine);
      }
      if (m_bShowLabels) {
        RenderLabels(engine);
      }
      if (m_bShowResultTable) {
        if (0 < m_results.m_listSeriesData.Count) {
          // For an Outer border the rectangle moves by the border width: width 2 moves X by +2 and
          // Y by -2. Inner and None leave it as it is.
          float fBorderWidth = (float)m_results.m_border.m_dWidth;
          RectangleRD rect = m_rectResultTable;
          switch (m_results.m_border.m_style) {
            case BorderType.Outer:
              rect.X += fBorderWidth;
              rect.Y -= fBorderWidth;
              break;
            case BorderType.Inner:
              break;
            case BorderType.None:
              break;
            default:
              break;
          }
          // The table rotation is stored in degrees. The placement test and point rotation use
          // radians, while the draw calls take degrees.
          double rotateAngle = m_results.m_dRotateAngle;
          double rotateAngleAsRads = MathRoutines.DegreesAsRadians(rotateAngle);
          // Rendering anchor:
          PointFloat pfAnchor;
          // Render rotation origin:
          PointFloat pfRotationOrigin;
          // rect is passed by ref but not changed; pfAnchor and the shift pick the corner that
          // keeps the rotated table inside the plot.
          PointFloat shift = CalculateAnchorAndRotationOrigin(rotateAngleAsRads, ref rect, out pfAnchor, out pfRotationOrigin);

          // Background rectangle: it moves left by half its width and by half its height in Y,
          // then by the shift. For example, 120 x 80 at (300, 120) with shift (4, -4) becomes
          // (244, 156).
          RectangleRD rectResult = rect;
          rectResult.X -= rectResult.Width / 2.0f;
          rectResult.Y += rectResult.Height / 2.0f;
          rectResult.Location += shift;

          // The GDI engine has its own rotated-rectangle routine; other engines take one extra
          // argument.
          if (engine is RenderingEngineGDI) {
            m_chart.DrawRectFillRotatedBorderedGDI(rectResult, pfAnchor
              , m_results.m_backGround, false, RectangleRD.Empty
              , rotateAngle, m_results.m_border.m_style, fBorderWidth, m_results.m_border.m_color1, m_results.m_border.m_color2);
          } else {
            m_chart.DrawRectFillRotatedBordered(rectResult, pfAnchor
              , m_results.m_backGround, false, RectangleRD.Empty
              , rotateAngle, m_results.m_border.m_style, fBorderWidth, m_results.m_border.m_color1, m_results.m_border.m_color2, false);
          }
          // Content origin: the anchor moves it left by anchor.X of the width and down by (1 -
          // anchor.Y) of the height, then padding is added. For example, anchor (1, 0), a 120 x 80
          // rect at (300, 120) and padding 5 give X = 300 - 120 + 5 = 185 and Y = 120 + 80 + 5 =
          // 205.
          PointFloat startLocation = rect.Location;
          startLocation.X -= pfAnchor.X * rect.Width;
          startLocation.Y += (1f - pfAnchor.Y) * rect.Height;
          startLocation.X += (float)m_results.m_padding.Left;
          startLocation.Y += (float)m_results.m_padding.Top;
          PointFloat temLoc = startLocation;
          PointFloat temLocStart = startLocation;
          AxisRoundBase.RotateAround(pfRotationOrigin, ref temLoc, rotateAngleAsRads);

          // Color strips are centered on their anchor point.
          PointFloat labelAnchor = new PointFloat(0.5f, 0.5f); 

          // Left edge shared by every title and row; startLocation.X returns to it for each
          // series.
          float baseX = startLocation.X;
          for (int i = 0; i < m_results.m_listSeriesData.Count; i++) {
            ResultTable.SeriesData seriesData = m_results.m_listSeriesData[i];
            // The title spans the table width inside the left and right padding, and its measured
            // height grows by 4 pixels above and below.
            RectangleRD rectTitle = seriesData.RectTitle;
            rectTitle.X = baseX;
            rectTitle.Y = startLocation.Y;
            rectTitle.Width = (float)(rect.Width - m_results.m_padding.Left - m_results.m_padding.Right);
            rectTitle.Height += 2.0f * 4.0f;

            // The color strip is the full table width and a quarter of the title height, for
            // example 7 for a 28-pixel title.
            SizeFloat colorRectSize = new SizeFloat(rect.Width, rectTitle.Height / 4);
            ColorRD labelColor = ColorRD.Transparent;
            // The per-series color from GetLabelColor, or the table's single text color, is used
            // for the title and all rows of this series.
            if (m_results.m_bUseSeriesTitleColor) {
              labelColor = GetLabelColor(seriesData.Series);
            } else {
              labelColor = m_results.m_textColor;
            }
            // Draw the colored rectangle
            temLoc = rectTitle.Location + new PointFloat(rectTitle.Size.Width / 2, rectTitle.Size.Height / 2);
            // The strip anchor sits at the title's center X, padding Top above the title's top
            // edge. It is computed before temLoc is rotated in place.
            PointFloat pfRectAnchor = new PointFloat(temLoc.X, temLoc.Y - (float)m_results.m_padding.Top - rectTitle.Size.Height / 2f);
            AxisRoundBase.RotateAround(pfRotationOrigin, ref temLoc, rotateAngleAsRads);
            temLoc += shift;
            if (m_bShowColorIndicator) {
              ColorRD fillColor = GetLabelFillColor(seriesData.Series);
              AxisRoundBase.RotateAround(pfRotationOrigin, ref pfRectAnchor, rotateAngleAsRads);
              pfRectAnchor += shift;
              engine.DrawRotatedRectBordered(labelAnchor, pfRectAnchor, colorRectSize, fillColor, fillColor, Direction.None.ToRenderingType(), rotateAngle, BorderType.None.ToRenderingType(), 0f, fillColor, fillColor);
            }
            // Draw the series title
            startLocation.X = baseX;
            // Title text is placed 2 pixels lower; the later advance subtracts those 2, so the
            // title occupies exactly its height.
            startLocation.Y += 2;
            temLoc = startLocation + new PointFloat(rectTitle.Size.Width / 2, rectTitle.Size.Height / 2);
            AxisRoundBase.RotateAround(pfRotationOrigin, ref temLoc, rotateAngleAsRads);
            temLoc += shift;
            // Centered at the rotated title center, and drawn at rotateAngle so the text turns
            // with the table.
            BatchTextDrawItem textDrawItem = new BatchTextDrawItem(this,
                                                                                null, seriesData.Title, temLoc, m_results.m_titleFontShared, labelColor,
                                                                                    Alignment.Center, Alignment.Center, rotateAngle, ref rectTitle);
            textDrawItem.m_rectFTextMeasured = RectangleRD.Empty;                // Disable expensive text measurement
            engine.DrawRotatedString(textDrawItem);

            // Line below name
            float lineY = rectTitle.Bottom;
            // Net of the earlier +2, Y advances by the title height. lineY above marks where the
            // divider between labels and values starts.
            startLocation.Y += rectTitle.Height - 2;

            // Draw series values
            // When the next series holds identical data, its values are not drawn again.
            if (!m_results.SameDataForNextSeries(i)) {
              // Reached only when the check above fails; otherwise this series draws no rows,
              // divider or separator, and the next title follows directly below.
              startLocation.Y += 2;
              // Each data row is displayed with its own label.
              {
                // valuesX stays at baseX for every row, because startLocation.X is reset to it
                // after each row.
                float valuesX = baseX;
                float labelWidth = seriesData.LabelsMaxWidth;
                foreach (ResultTable.Row rowData in seriesData.DataRows) {
                  valuesX = startLocation.X;
                  startLocation.X = valuesX + 4; // Offset value by 4 from the left border
                  // The row label is measured with the row font and drawn centered on its measured
                  // box, so its left edge sits at startLocation.
                  RectangleRD textMeasured = engine.MeasureString(rowData.Label, m_results.m_dataRowFontShared);
                  temLoc = startLocation + new PointFloat(textMeasured.Width / 2, textMeasured.Height / 2);
                  AxisRoundBase.RotateAround(pfRotationOrigin, ref temLoc, rotateAngleAsRads);
                  temLoc += shift;
                  textDrawItem = new BatchTextDrawItem(this, 
                                     null, rowData.Label, temLoc, m_results.m_dataRowFontShared,
                                     labelColor, Alignment.Center, Alignment.Center, rotateAngle, ref textMeasured);
                  engine.DrawRotatedString(textDrawItem);
                  // Values start after the widest label of the series, so the columns line up
                  // across rows.
                  startLocation.X += labelWidth;
                  for (int j = 0; j < rowData.Values.Count; j++) {
                    textMeasured = engine.MeasureString(rowData.Values[j], m_results.m_dataRowFontShared);
                    // Each value moves X by ValueOffset + 4 only, not by its text width: value j
                    // is centered at baseX + 4 + labelWidth + (j + 1) * (ValueOffset + 4) plus
                    // half its width.
                    startLocation.X += ResultTable.ValueOffset + 4;
                    temLoc = startLocation + new PointFloat(textMeasured.Width / 2, textMeasured.Height / 2);
                    AxisRoundBase.RotateAround(pfRotationOrigin, ref temLoc, rotateAngleAsRads);
                    temLoc += shift;
                    textDrawItem = new BatchTextDrawItem(this, null, rowData.Values[j],
                                                                                            temLoc, m_results.m_dataRowFontShared,
                                                                                                labelColor, Alignment.Center, Alignment.Center, rotateAngle, ref textMeasured);
                    engine.DrawRotatedString(textDrawItem);
                  }
                  // Rows stack by their tallest label height, and X returns to the row start.
                  startLocation.Y += rowData.LabelsMaxHeight;
                  startLocation.X = valuesX;
                }
                // The divider sits at X = baseX + labelWidth + ValueOffset and runs from lineY
                // down to the Y reached after the last row. It is drawn at half the border width
                // in the border color.
                valuesX += labelWidth + ResultTable.ValueOffset;
                PointFloat valuesLineStart = new PointFloat(valuesX, lineY);
                PointFloat valuesLineEnd = new PointFloat(valuesX, startLocation.Y);
                AxisRoundBase.RotateAround(pfRotationOrigin, ref valuesLineStart, rotateAngleAsRads);
                AxisRoundBase.RotateAround(pfRotationOrigin, ref valuesLineEnd, rotateAngleAsRads);
                valuesLineStart += shift;
                valuesLineEnd += shift;
                engine.DrawPolyLine(new[] { valuesLineStart, valuesLineEnd }, (float)(fBorderWidth / 2), LinePattern.Solid, 1, LineAntialias.None, m_results.m_border.m_color1.Color, LineJointMitering.Mitered);
                startLocation.Y += 2;
                // Draw series separator if there are more series to draw after this
                if (1 < m_results.m_listSeriesData.Count && i < m_results.m_listSeriesData.Count - 1) {
                  valuesLineStart = new PointFloat(rectTitle.X, startLocation.Y);
                  valuesLineEnd = new PointFloat(rectTitle.Right, startLocation.Y);
                  AxisRoundBase.RotateAround(pfRotationOrigin, ref valuesLineStart, rotateAngleAsRads);
                  AxisRoundBase.RotateAround(pfRotationOrigin, ref valuesLineEnd, rotateAngleAsRads);
                  valuesLineStart += shift;
                  valuesLineEnd += shift;
                  engine.DrawPolyLine(new[] { valuesLineStart, valuesLineEnd }, (float)(fBorderWidth / 2), LinePattern.Solid, 1, LineAntialias.None, m_results.m_border.m_color1.Color, LineJointMitering.Mitered);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Disposes the owned styles, font, result table and draw data only when disposing, releasing
    /// the tracking point textures before the style itself. The fields are cleared in both cases
    /// before the base runs.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (m_trackingPointStyle != null) {
          m_trackingPointStyle.DisposeTextures();
          m_trackingPointStyle.Dispose();
        }
        if (m_labelBorderStyle != null) {
          m_labelBorderStyle.Dispose();
        }
        if (m_labelFill != null) {
          m_labelFill.Dispose();
        }
        if (m_labelFont != null) {
          m_labelFont.Dispose();
        }
        if (m_results != null) {
          m_results.Dispose();
        }
        if (m_ddHaircross != null) {
          m_ddHaircross.Dispose();
        }
        if (m_ddPoint != null) {
          m_ddPoint.Dispose();
        }
      }
      m_trackingPointStyle = null;
      m_labelBorderStyle = null;
      m_labelFill = null;
      m_labelFont = null;
      m_results = null;
      m_ddHaircross = null;
      m_ddPoint = null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Restores the non-serialized shared font from the deserialized label font, and starts with no
    /// found point.
    /// </summary>
    [OnDeserialized]
    void OnDeserialized(StreamingContext context) {
      m_labelFontShared = m_labelFont.ToSharedFont();
      m_bCursorPointFound = false;
    }

    public override string ToString() {
      return "";
    }

    #region Dependency properties

    /// <summary>
    /// Registered default false, like the field. Each change callback in this region casts the
    /// sender and returns when the new value equals its m_ field; otherwise it stores the value and
    /// invalidates the chart.
    /// </summary>
    public static readonly DependencyProperty SnapToNearestDataPointProperty = RegisterDependencyProperty<bool, DataCursor>("SnapToNearestDataPoint", false, SnapToNearestDataPointChanged);
    internal static void SnapToNearestDataPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      bool newValue = (bool)e.NewValue;
      if (dataCursor.m_bSnapToNearestDataPoint == newValue) {
        return;
      }
      dataCursor.m_bSnapToNearestDataPoint = newValue;
      dataCursor.InvalidateChart();
    }
    public static readonly DependencyProperty RealTimeTrackingProperty = RegisterDependencyProperty<bool, DataCursor>("RealTimeTracking", false, RealTimeTrackingChanged);
    internal static void RealTimeTrackingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      bool newValue = (bool)e.NewValue;
      if (dataCursor.m_bRealtimeTracking == newValue) {
        return;
      }
      dataCursor.m_bRealtimeTracking = newValue;
      dataCursor.InvalidateChart();
    }
    public static readonly DependencyProperty ShowLabelsProperty = RegisterDependencyProperty<bool, DataCursor>("ShowLabels", true, ShowLabelsChanged);
    internal static void ShowLabelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      bool newValue = (bool)e.NewValue;
      if (dataCursor.m_bShowLabels == newValue) {
        return;
      }
      dataCursor.m_bShowLabels = newValue;
      dataCursor.InvalidateChart();
    }

    public static readonly DependencyProperty ShowColorIndicatorProperty = RegisterDependencyProperty<bool, DataCursor>("ShowColorIndicator", true, ShowColorIndicatorChanged);
    internal static void ShowColorIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      bool newValue = (bool)e.NewValue;
      if (dataCursor.m_bShowColorIndicator == newValue) {
        return;
      }
      dataCursor.m_bShowColorIndicator = newValue;
      dataCursor.InvalidateChart();
    }

    public static readonly DependencyProperty ShowTagProperty = RegisterDependencyProperty<bool, DataCursor>("ShowTag", false, ShowTagChanged);
    internal static void ShowTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      bool newValue = (bool)e.NewValue;
      if (dataCursor.m_bShowTag == newValue) {
        return;
      }
      dataCursor.m_bShowTag = newValue;
      dataCursor.InvalidateChart();
    }

    /// <summary>
    /// Default "Tag" matches Construct. String == compares by value, so an equal new string does
    /// not invalidate the chart.
    /// </summary>
    public static readonly DependencyProperty strTagProperty = RegisterDependencyProperty<string, DataCursor>("strTag", "Tag", StrTagChanged);
    internal static void StrTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      string newValue = (string)e.NewValue;
      if (dataCursor.m_strTag == newValue) {
        return;
      }
      dataCursor.m_strTag = newValue;
      dataCursor.InvalidateChart();
    }

    public static readonly DependencyProperty ShowTrackingPointProperty = RegisterDependencyProperty<bool, DataCursor>("ShowTrackingPoint", true, ShowTrackingPointChanged);
    internal static void ShowTrackingPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      bool newValue = (bool)e.NewValue;
      if (dataCursor.m_bShowTrackingPoint == newValue) {
        return;
      }
      dataCursor.m_bShowTrackingPoint = newValue;
      dataCursor.InvalidateChart();
    }

    public static readonly DependencyProperty ShowHaircrossLinesProperty = RegisterDependencyProperty<bool, DataCursor>("ShowHaircrossLines", true, ShowHaircrossLinesChanged);
    internal static void ShowHaircrossLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      bool newValue = (bool)e.NewValue;
      if (dataCursor.m_bShowHaircross == newValue) {
        return;
      }
      dataCursor.m_bShowHaircross = newValue;
      dataCursor.InvalidateChart();
    }

    public static readonly DependencyProperty ShowResultTableProperty = RegisterDependencyProperty<bool, DataCursor>("ShowResultTable", true, ShowResultTableChanged);
    internal static void ShowResultTableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      bool newValue = (bool)e.NewValue;
      if (dataCursor.m_bShowResultTable == newValue) {
        return;
      }
      dataCursor.m_bShowResultTable = newValue;
      dataCursor.InvalidateChart();
    }

    /// <summary>
    /// Unlike SetTrackingPointStyle, this replaces the style without disposing the old one. It
    /// returns early only when a style is set and the same instance arrives, so null over null
    /// still invalidates.
    /// </summary>
    internal static void TrackingPointStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      var newValue = (PointShapeStyle)e.NewValue;
      if (dataCursor.m_trackingPointStyle != null && (dataCursor.m_trackingPointStyle == newValue)) {
        return;
      }
      dataCursor.m_trackingPointStyle = newValue;
      dataCursor.InvalidateChart();
    }

    /// <summary>
    /// Default null, while Construct supplies a font. The early return also needs
    /// m_labelFontShared, so the same font is converted again when the shared form is missing. The
    /// old font is not disposed here, unlike in SetLabelFont.
    /// </summary>
    public static readonly DependencyProperty LabelFontProperty = RegisterDependencyProperty<WpfFont, DataCursor>("LabelFont", null, LabelFontChanged);
    internal static void LabelFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      var newValue = (WpfFont)e.NewValue;
      if (dataCursor.m_labelFontShared != null && (dataCursor.m_labelFont == newValue)) {
        return;
      }
      dataCursor.m_labelFont = newValue;
      dataCursor.m_labelFontShared = newValue.ToSharedFont();
      dataCursor.InvalidateChart();
    }

    /// <summary>
    /// Unlike SetResults, the previous table is not disposed; the same instance returns early only
    /// when a table is already set.
    /// </summary>
    public static readonly DependencyProperty ResultsProperty = RegisterDependencyProperty<ResultTable, DataCursor>("Results", null, ResultsChanged);
    internal static void ResultsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      var newValue = (ResultTable)e.NewValue;
      if (dataCursor.m_results != null && (dataCursor.m_results == newValue)) {
        return;
      }
      dataCursor.m_results = newValue;
      dataCursor.InvalidateChart();
    }

    /// <summary>
    /// Default false, so IsVisible reports false until Visible is set to true.
    /// </summary>
    public static readonly DependencyProperty VisibleProperty = RegisterDependencyProperty<bool, DataCursor>("Visible", false, VisibleChanged);
    internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      DataCursor dataCursor = (DataCursor)d;
      var newValue = (bool)e.NewValue;
      if (dataCursor.m_bVisible == newValue) {
        return;
      }
      dataCursor.m_bVisible = newValue;
      dataCursor.InvalidateChart();
    }
    #endregion
  }
}
