/*
 * Implements a chart cursor that follows a pointer position and draws a haircross, a tracking
 * point, labels and a table of per-series result rows. Each public dependency property has a
 * matching internal m_ field. Its change callback copies the new value into that field and
 * invalidates the chart, and the prepare and render methods read only the fields. TrackPosition
 * clears the result table and sets m_bTrackingValid, which decides whether Render draws anything.
 * PrepareTrackingPoint and PrepareResultTable build the draw data and the table rectangle that
 * Render uses. The table can be rotated, and GetRotationPlacement picks which of four corner
 * anchors keeps the rotated table inside the plot area.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.Common.InternalExtensions;

using EngineFont = global::ElvaRo.RenderingDefinitions.SharedFont;
using RenderData = global::ElvaRo.RenderingEngine.DrawData;
using FontProvider = global::ElvaRo.WPF.ChartingMVVM.DefaultFonts;
using EngineFontType = global::ElvaRo.WPF.ChartingMVVM.FontUsage;
using StringTable = global::tastd;
using DrawDataScope = global::ElvaRo.Common.InternalEnums.FreeDrawDataReason;
using PointDrawOptions = global::ElvaRo.RenderingDefinitions.PointShapeData;
using TextDrawingProperties = global::ElvaRo.RenderingDefinitions.BatchTextDrawItem;
using CaptionAlignment = global::ElvaRo.RenderingDefinitions.Alignment;
using IndicatorArrowType = global::ElvaRo.RenderingDefinitions.Direction;
using IndicatorDirection = global::ElvaRo.RenderingDefinitions.BorderType;
using SeparatorLineStyle = global::ElvaRo.RenderingDefinitions.LinePattern;
using SeparatorLineFill = global::ElvaRo.RenderingDefinitions.LineAntialias;
using LineAnchoring = global::ElvaRo.RenderingDefinitions.LineJointMitering;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor {
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// A chart node whose haircross, label and search hooks are empty or fixed here, so subclasses
    /// supply the actual tracking and drawing. The base class itself prepares and draws the
    /// tracking point and the rotated result table.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursor : ChartNode {
        internal bool m_bCursorPointFound;
        #region Dependency Properties
        /// <summary>
        /// Creates a cursor with a null owner. It still runs Initialize through the owner
        /// constructor, so it gets the same default styles, font and result table.
        /// </summary>
        public DataCursor() : this(null) { }
        /// <summary>
        /// Defaults to false, which matches the field's default value. That is why
        /// SyncDependencyProperties does not need to push it. TrackPosition passes the field to the
        /// virtual search overload.
        /// </summary>
        public static readonly DependencyProperty SnapToNearestDataPointProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>("SnapToNearestDataPoint", false, new PropertyChangedCallback(OnSnapToNearestDataPointChanged), null, null);
        /// <summary>Gets and sets if cursor is snapped to the nearest data point. This is a dependency property.</summary>
        [Description("Gets and sets if cursor is snapped to the nearest data point. This is a dependency property.")]
        public bool SnapToNearestDataPoint {
            get { return (bool)GetValue(SnapToNearestDataPointProperty); }
            set { SetValue(SnapToNearestDataPointProperty, value); }
        }

        /// <summary>
        /// Defaults to true, which matches Initialize. Render calls RenderLabels only while the
        /// mirrored field is true.
        /// </summary>
        public static readonly DependencyProperty ShowLabelsProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>("ShowLabels", true, new PropertyChangedCallback(OnShowLabelsChanged), null, null);
        /// <summary>Gets and sets if the axis labels are shown. This is a dependency property.</summary>
        [Description("Gets and sets if the axis labels are shown. This is a dependency property.")]
        public bool ShowLabels {
            get { return (bool)GetValue(ShowLabelsProperty); }
            set { SetValue(ShowLabelsProperty, value); }
        }

        /// <summary>
        /// When the field is true, Render draws a thin bar in the series indicator color above each
        /// result row's title.
        /// </summary>
        public static readonly DependencyProperty ShowColorIndicatorProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>("ShowColorIndicator", true, new PropertyChangedCallback(OnShowColorIndicatorChanged), null, null);
        /// <summary>Gets and sets if the Color Indicator is shown above the result table. This is a dependency property.</summary>
        [Description("Gets and sets if the Color Indicator is shown above the result table. This is a dependency property.")]
        public bool ShowColorIndicator {
            get { return (bool)GetValue(ShowColorIndicatorProperty); }
            set { SetValue(ShowColorIndicatorProperty, value); }
        }

        /// <summary>
        /// Defaults to false. In this class the mirrored field is read only by IsActive, where it
        /// counts as one of the features that can make the cursor active.
        /// </summary>
        public static readonly DependencyProperty ShowTagProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>("ShowTag", false, new PropertyChangedCallback(OnShowTagChanged), null, null);
        /// <summary>Gets and sets if tag field is shown in the result table. This is a dependency property.</summary>
        [Description("Gets and sets if tag field is shown in the result table. This is a dependency property.")]
        public bool ShowTag {
            get { return (bool)GetValue(ShowTagProperty); }
            set { SetValue(ShowTagProperty, value); }
        }

        /// <summary>Gets and sets the tag field name shown in the result table if ShowTag is enabled. This is a dependency property.</summary>
        [Description("Gets and sets the tag field name shown in the result table if ShowTag is enabled. This is a dependency property.")]
        public string strTag {
            get { return (string)GetValue(strTagProperty); }
            set { SetValue(strTagProperty, value); }
        }
        /// <summary>
        /// The registration default is the literal text shown. Initialize then writes m_strTag,
        /// taken from the string table, through SetCurrentValue, so a newly built cursor reports
        /// that value instead.
        /// </summary>
        public static readonly DependencyProperty strTagProperty = ChartNode.RegisterDependencyProperty<string, DataCursor>("strTag", "strTag", new PropertyChangedCallback(OnTagTextChanged), null, null);

        /// <summary>
        /// When the field is false, PrepareTrackingPoint releases the tracking point draw data and
        /// Render skips RenderTrackingPoint.
        /// </summary>
        public static readonly DependencyProperty ShowTrackingPointProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>("ShowTrackingPoint", true, new PropertyChangedCallback(OnShowTrackingPointChanged), null, null);
        /// <summary>Gets and sets if tracking point is shown. This is a dependency property.</summary>
        [Description("Gets and sets if tracking point is shown. This is a dependency property.")]
        public bool ShowTrackingPoint {
            get { return (bool)GetValue(ShowTrackingPointProperty); }
            set { SetValue(ShowTrackingPointProperty, value); }
        }

        /// <summary>
        /// Backed by the field m_bShowHaircross, whose name differs from the property name. Render
        /// calls RenderHaircross only while that field is true.
        /// </summary>
        public static readonly DependencyProperty ShowHaircrossLinesProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>("ShowHaircrossLines", true, new PropertyChangedCallback(OnShowHaircrossChanged), null, null);
        /// <summary>Gets and sets if haircross lines are shown. This is a dependency property.</summary>
        [Description("Gets and sets if haircross lines are shown. This is a dependency property.")]
        public bool ShowHaircrossLines {
            get { return (bool)GetValue(ShowHaircrossLinesProperty); }
            set { SetValue(ShowHaircrossLinesProperty, value); }
        }

        /// <summary>
        /// When the field is false, PrepareResultTable returns before measuring and Render skips
        /// the whole table block.
        /// </summary>
        public static readonly DependencyProperty ShowResultTableProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>("ShowResultTable", true, new PropertyChangedCallback(OnShowResultTableChanged), null, null);
        /// <summary>Gets and sets if the result table is shown. This is a dependency property.</summary>
        [Description("Gets and sets if the result table is shown. This is a dependency property.")]
        public bool ShowResultTable {
            get { return (bool)GetValue(ShowResultTableProperty); }
            set { SetValue(ShowResultTableProperty, value); }
        }

        /// <summary>
        /// Registered with a null default. Initialize replaces it with the font built from the
        /// engine's default data cursor label font, and the callback keeps m_labelEngineFont
        /// converted from it.
        /// </summary>
        public static readonly DependencyProperty LabelFontProperty = ChartNode.RegisterDependencyProperty<WpfFont, DataCursor>("LabelFont", null, new PropertyChangedCallback(OnLabelFontChanged), null, null);
        /// <summary>Gets and sets Label font. This is a dependency property.</summary>
        [Description("Gets and sets Label font. This is a dependency property.")]
        public WpfFont LabelFont {
            get { return (WpfFont)GetValue(LabelFontProperty); }
            set { SetValue(LabelFontProperty, value); }
        }

        /// <summary>
        /// Holds the table object that stores the entries, fonts, border, padding and rotation
        /// angle used by Render.
        /// </summary>
        public static readonly DependencyProperty ResultsProperty = ChartNode.RegisterDependencyProperty<ResultTable, DataCursor>("Results", null, new PropertyChangedCallback(OnResultsChanged), null, null);
        /// <summary>Gets and sets the result table properties. This is a dependency property.</summary>
        [Description("Gets and sets the result table properties. This is a dependency property.")]
        public ResultTable Results {
            get { return (ResultTable)GetValue(ResultsProperty); }
            set { SetValue(ResultsProperty, value); }
        }

        /// <summary>
        /// Defaults to false and is not pushed by SyncDependencyProperties. IsActive therefore
        /// stays false until Visible is set to true, whatever the Show flags are.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>(StringTable.anfys(33186), false, new PropertyChangedCallback(OnVisibleChanged), null, null);
        /// <summary>Gets and sets the data cursor's visible state. This is a dependency property.</summary>
        [Description("Gets and sets the data cursor's visible state. This is a dependency property.")]
        public bool Visible {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        #endregion

        #region member variables
        #region control design
        internal bool m_bTrackSeries = true;
        internal double m_dPixelToleranceForTracking = 20;
        /// <summary>
        /// These fields mirror the dependency properties. Prepare and render code reads them
        /// directly, so every property callback must keep them in step with the property values.
        /// </summary>
        internal bool m_bSnapToNearestDataPoint;
        internal bool m_bShowLabels;
        internal bool m_bShowTrackingPoint;
        internal bool m_bShowHaircross;
        internal bool m_bShowResultTable;
        internal bool m_bShowColorIndicator;
        internal bool m_bShowTag;
        internal string m_strTag;
        /// <summary>
        /// Owned by the cursor. Replacing it through SetTrackingPointStyle, or disposing the
        /// cursor, disposes it, and Dispose also deletes its bitmaps.
        /// </summary>
        internal PointShapeStyle m_trackingPointStyle;
        internal Border m_labelBorderStyle;
        internal Fill m_labelFill;
        internal WpfFont m_labelFont;
        internal bool m_bVisible;
        internal bool m_bRealtimeTracking;
        internal ResultTable m_results;
        #endregion
        #region rendering related
        /// <summary>
        /// Rebuilt from m_labelFont after deserialization, because engine fonts are not serialized.
        /// </summary>
        [NonSerialized]
        internal EngineFont m_labelEngineFont;
        /// <summary>
        /// Engine-bound draw data. FreeDrawData releases both draw data fields when the rendering
        /// engine changes.
        /// </summary>
        [NonSerialized]
        internal RenderData m_cursorDrawData;
        [NonSerialized]
        internal RenderData m_trackingPointDrawData;
        /// <summary>
        /// Set by PrepareResultTable so that its lower-left corner sits at the tracked point.
        /// Render reads it as the starting table rectangle.
        /// </summary>
        [NonSerialized]
        RectangleRD m_resultTableRect;
        /// <summary>
        /// Written by TrackPosition. When it is false, Render returns before drawing anything.
        /// </summary>
        [NonSerialized]
        internal bool m_bTrackingValid;
        #endregion
        #endregion

        #region constructors
        /// <summary>
        /// A 4×4 grid of rotated corner positions, one row per placement candidate. It is allocated
        /// on the first GetRotationPlacement call and overwritten on every later call.
        /// </summary>
        PointFloat[][] m_aRotatingCornerCandidates;

        public DataCursor(IChartNode owner) : base(owner) {
            Initialize();
        }
        /// <summary>
        /// Builds the default tracking point style, label border, label fill, label font and result
        /// table. Each border and fill stores a UI color and the render color converted from it.
        /// SyncDependencyProperties must run last so the properties take the field values. Its
        /// callbacks then find each field already equal to the new value and return without
        /// invalidating the chart.
        /// </summary>
        void Initialize() {
            m_trackingPointStyle = new PointShapeStyle(
                this, Shape.Rectangle, DefaultColors.DataCursorFill1, DefaultColors.DataCursorFill2, DefaultColors.DataCursorFill3, DefaultColors.DataCursorBorder,
                10, 10, 1, 45, 1, GradientFillPoint.Solid, Direction.None,
                null
            );
            m_labelBorderStyle = new Border(this);
            m_labelBorderStyle.m_color1UI = DefaultColors.DataCursorBorder;
            m_labelBorderStyle.m_color1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_labelBorderStyle.m_color1UI);
            m_labelBorderStyle.m_dWidth = 2;
            m_labelEngineFont = FontProvider.Create(EngineFontType.DataCursorLabel);
            m_labelFont = m_labelEngineFont.ToPlatFont(this);
            m_labelFill = new Fill(this);
            m_labelFill.m_colorUI = DefaultColors.DataCursorLabelFill1;
            m_labelFill.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_labelFill.m_colorUI);
            m_bShowHaircross = true;
            m_bShowLabels = true;
            m_bShowResultTable = true;
            m_bShowTrackingPoint = true;
            m_bShowColorIndicator = true;
            m_bShowTag = false;
            m_strTag = StringTable.anfys(32776);
            m_results = new ResultTable(this);
            SyncDependencyProperties();
        }

        /// <summary>
        /// Combines the base result with the result table's own owner update using OR. It returns
        /// true when either call returned true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt node) {
            bool a = base.SetSubNodeOwners(node);
            if(m_results != null) {
                a |= m_results.SetSubNodeOwners(this);
            }
            return a;
        }

        /// <summary>
        /// SetCurrentValue writes each property value without replacing a binding or a local value
        /// already set on the property. Visible and SnapToNearestDataPoint are left out because
        /// their fields and defaults are both false.
        /// </summary>
        void SyncDependencyProperties() {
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
        #endregion

        #region rendering related internal methods
        /// <summary>
        /// These are empty or constant in the base class. Render asks GetIndicatorColor and
        /// GetTitleColor for every result row, so without overrides the indicator bars are white
        /// and titles that use the series color are black.
        /// </summary>
        internal virtual void UpdateTrackingState(bool state) { }
        internal virtual ColorRD GetIndicatorColor(ChartNode series) { return ColorRD.White; }
        internal virtual ColorRD GetTitleColor(ChartNode series) { return ColorRD.Black; }

        internal virtual void RenderLabels(IRenderingEngine engine) { }
        
        /// <summary>
        /// Own draw data is released only for the EngineChanged scope. The result table receives every
        /// scope.
        /// </summary>
        internal virtual void FreeDrawData(DrawDataScope scope) {
            // The references are nulled after disposal. The next PrepareTrackingPoint call then
            // starts from no draw data and builds fresh data for the new engine.
            if(scope == DrawDataScope.EngineChanged) {
                m_cursorDrawData.NullSafeDispose();
                m_trackingPointDrawData.NullSafeDispose();
                m_cursorDrawData = null;
                m_trackingPointDrawData = null;
            }
            if(m_results != null) m_results.HandleRenderingEvent(scope);
        }
        #endregion

        #region private & internal methods - setters
        /// <summary>
        /// The old style is disposed only when a different instance replaces it. Passing the
        /// current style again keeps it alive, and passing null disposes the old one and stores
        /// null. The three setters that follow use the same rule.
        /// </summary>
        internal void SetTrackingPointStyle(PointShapeStyle style) {
            if(m_trackingPointStyle != null && m_trackingPointStyle != style)
                m_trackingPointStyle.Dispose();
            m_trackingPointStyle = style;
        }

        void SetLabelBorderStyle(Border border) {
            if(m_labelBorderStyle != null && m_labelBorderStyle != border)
                m_labelBorderStyle.Dispose();
            m_labelBorderStyle = border;
        }

        void SetLabelFill(Fill fill) {
            if(m_labelFill != null && m_labelFill != fill)
                m_labelFill.Dispose();
            m_labelFill = fill;
        }

        /// <summary>
        /// Keeps m_labelEngineFont in step with the WPF font. A null font also clears the engine
        /// font.
        /// </summary>
        void SetLabelFont(WpfFont font) {
            if(m_labelFont != null && m_labelFont != font)
                m_labelFont.Dispose();
            m_labelFont = font;
            if(m_labelFont != null)
                m_labelEngineFont = m_labelFont.ToSharedFont();
            else
                m_labelEngineFont = null;
        }

        void SetResults(ResultTable results) {
            if(m_results != null && m_results != results)
                m_results.Dispose();
            m_results = results;
        }

        /// <summary>
        /// Forwards one series' title, key and values to the result table, which must not be null.
        /// Render lays out each stored entry as one titled block of rows.
        /// </summary>
        internal void AddResultRow(ChartNode series, string title, string key, List<string> values) {
            m_results.SetSeriesValues(series, title, key, values);
        }
        #endregion

        #region internal methods
        /// <summary>
        /// Visibility is required in every case. For example, all Show flags true with Visible
        /// false gives false, while Visible true with only ShowTag true gives true.
        /// </summary>
        internal bool IsActive() {
            return ((m_bShowLabels || m_bShowHaircross || m_bShowResultTable ||
                    m_bShowTrackingPoint || m_bShowColorIndicator || m_bShowTag) && m_bVisible);
        }

        internal virtual void PrepareLabels(IRenderingEngine engine, PointFloat point) { }

        /// <summary>
        /// A bitmap shape with no bitmap image yields no draw data at all. A bitmap shape creates a
        /// texture when its index is negative or the engine has disposed it, and drops the old draw
        /// data so it is rebuilt against the new texture. A non-bitmap shape that still holds a
        /// texture index deletes its bitmaps and drop its draw data. The draw data is then made for
        /// the single tracked point.
        /// </summary>
        internal virtual void PrepareTrackingPoint(IRenderingEngine engine, PointFloat point) {
            if((!m_bShowTrackingPoint) || (m_trackingPointStyle.BitmapImage == null && m_trackingPointStyle.m_enumShape == Shape.Bitmap)) {
                m_trackingPointDrawData.NullSafeDispose();
                m_trackingPointDrawData = null;
                return;
            }
            if(m_trackingPointStyle.m_enumShape == Shape.Bitmap) {
                if((m_trackingPointStyle.m_iBitmapResourceIndex < 0) || (engine.IsTextureDisposed(m_trackingPointStyle.m_iBitmapResourceIndex))) {
                    m_trackingPointDrawData.NullSafeDispose();
                    m_trackingPointDrawData = null;
                    m_trackingPointStyle.m_iBitmapResourceIndex = engine.CreateTexture(m_trackingPointStyle.m_renderingBitmap, m_trackingPointStyle.m_iBitmapAlphaLevel);
                }

            } else if(m_trackingPointStyle.m_iBitmapResourceIndex >= 0) {

                m_trackingPointStyle.DeleteBitmaps();
                m_trackingPointDrawData.NullSafeDispose();
                m_trackingPointDrawData = null;
            }
            PointDrawOptions aOptions = m_trackingPointStyle.ToPointShapeData();
            engine.MakeShapeListDrawData(ref m_trackingPointDrawData, new PointFloat[] { point }, aOptions, false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
        }


        /// <summary>
        /// Measures the table and anchors it above the point. For example, point (100, 200) and
        /// size 80×50 give a rectangle at X 100, Y 150, 80 wide and 50 high, so its bottom edge
        /// lies on the point.
        /// </summary>
        internal virtual void PrepareResultTable(IRenderingEngine engine, PointFloat point) {
            if(!m_bShowResultTable) return;
            m_results.SetSubNodeOwners(this);
            m_results.MeasureSize(engine);
            SizeFloat aSize = m_results.m_size;
            m_resultTableRect = new RectangleRD(point.X, point.Y - aSize.Height, aSize.Width, aSize.Height);
        }

        /// <summary>
        /// The search hook for subclasses. The caller treats a NaN X coordinate as "nothing found".
        /// The base version returns the origin.
        /// </summary>
        internal virtual PointFloat TrackPosition(IRenderingEngine engine, PointFloat point, bool snapToNearest) {
            return new PointFloat();
        }

        /// <summary>
        /// Clears the result entries before anything else, so a position outside the area leaves an
        /// empty table. Tracking becomes valid only when the pointer lies inside the rectangle
        /// built from the chart margins and chart area size, the search returns a non-NaN X, and
        /// that result also lies inside the same rectangle.
        /// </summary>
        internal virtual void TrackPosition(IRenderingEngine engine, PointFloat point) {
            var rectangleRD = new RectangleRD(m_chart.m_iMarginLeft, m_chart.m_iMarginTop, m_chart.GetChartAreaHeight, m_chart.GetChartAreaWidth);
            m_results.ClearEntries();
            if(!rectangleRD.Contains(point)) {
                m_bTrackingValid = false;
                return;
            }
            var pointFloat = TrackPosition(engine, point, m_bSnapToNearestDataPoint);
            m_bTrackingValid = !float.IsNaN(pointFloat.X);
            if(m_bTrackingValid) {
                if(!rectangleRD.Contains(pointFloat)) m_bTrackingValid = false;
            }
        }

        /// <summary>
        /// Tries four placements in order: candidate 0 uses the lower-left corner as its first
        /// argument, and candidates 1 to 3 use Location, RTC and RBC with the corners shifted by
        /// (+W,+H), (−W,+H) and (−W,0). The first candidate whose four transformed corners all fall
        /// strictly inside the plot bounds wins. It returns a 4-pixel offset away from that corner
        /// and sets rotationOrigin as a fraction of the table size. displacement is always
        /// rect.LBC().
        /// </summary>
        PointFloat GetRotationPlacement(double angle, ref RectangleRD rect, out PointFloat rotationOrigin, out PointFloat displacement) {

            // The right and bottom bounds sit 2 pixels inside the client area less its margins.
            // The left and top checks below use a 1-pixel inset.
            float aRight = m_chart.m_iClientSizeW - m_chart.m_iMarginRight - 2;
            float aBottom = m_chart.m_iClientSizeH - m_chart.m_iMarginBottom - 2;

            if(m_aRotatingCornerCandidates == null) {

                m_aRotatingCornerCandidates = new PointFloat[4][];// 4 corners -> top left, bottom left,
                m_aRotatingCornerCandidates[0] = new PointFloat[4];// top right, bottom right
                m_aRotatingCornerCandidates[1] = new PointFloat[4];
                m_aRotatingCornerCandidates[2] = new PointFloat[4];
                m_aRotatingCornerCandidates[3] = new PointFloat[4];
            }
            m_aRotatingCornerCandidates[0][0] = AxisRoundBase.PointToOriginalRotation(rect.LBC(), rect.Location, angle);
            m_aRotatingCornerCandidates[0][1] = AxisRoundBase.PointToOriginalRotation(rect.LBC(), rect.RTC(), angle);
            m_aRotatingCornerCandidates[0][2] = AxisRoundBase.PointToOriginalRotation(rect.LBC(), rect.RBC(), angle);
            m_aRotatingCornerCandidates[0][3] = AxisRoundBase.PointToOriginalRotation(rect.LBC(), rect.LBC(), angle);

            m_aRotatingCornerCandidates[1][0] = AxisRoundBase.PointToOriginalRotation(
                rect.Location,
                rect.Location + new PointFloat(rect.Width, rect.Height), angle);

            m_aRotatingCornerCandidates[1][1] = AxisRoundBase.PointToOriginalRotation(
                rect.Location,
                rect.RTC() + new PointFloat(rect.Width, rect.Height), angle);

            m_aRotatingCornerCandidates[1][2] = AxisRoundBase.PointToOriginalRotation(
                rect.Location,
                rect.RBC() + new PointFloat(rect.Width, rect.Height), angle);

            m_aRotatingCornerCandidates[1][3] = AxisRoundBase.PointToOriginalRotation(
                rect.Location,
                rect.LBC() + new PointFloat(rect.Width, rect.Height), angle);

            m_aRotatingCornerCandidates[2][0] = AxisRoundBase.PointToOriginalRotation(
                rect.RTC(),
                rect.Location + new PointFloat(-rect.Width, rect.Height), angle);
            m_aRotatingCornerCandidates[2][1] = AxisRoundBase.PointToOriginalRotation(
                rect.RTC(),
                rect.RTC() + new PointFloat(-rect.Width, rect.Height), angle);
            m_aRotatingCornerCandidates[2][2] = AxisRoundBase.PointToOriginalRotation(
                rect.RTC(),
                rect.RBC() + new PointFloat(-rect.Width, rect.Height), angle);
            m_aRotatingCornerCandidates[2][3] = AxisRoundBase.PointToOriginalRotation(
                rect.RTC(),
                rect.LBC() + new PointFloat(-rect.Width, rect.Height), angle);

            m_aRotatingCornerCandidates[3][0] = AxisRoundBase.PointToOriginalRotation(
                rect.RBC(),
                rect.Location + new PointFloat(-rect.Width, 0), angle);
            m_aRotatingCornerCandidates[3][1] = AxisRoundBase.PointToOriginalRotation(
                rect.RBC(),
                rect.RTC() + new PointFloat(-rect.Width, 0), angle);
            m_aRotatingCornerCandidates[3][2] = AxisRoundBase.PointToOriginalRotation(
                rect.RBC(),
                rect.RBC() + new PointFloat(-rect.Width, 0), angle);
            m_aRotatingCornerCandidates[3][3] = AxisRoundBase.PointToOriginalRotation(
                rect.RBC(),
                rect.LBC() + new PointFloat(-rect.Width, 0), angle);

            // the right transformation matrix is the one where all the rect co-ordinates fit the plot-area.
            float aMargin = 4;
            for(var aMatrixItr = 0; aMatrixItr < m_aRotatingCornerCandidates.Length; aMatrixItr++) {
                var aMatrix = m_aRotatingCornerCandidates[aMatrixItr];

                var kPoint = 0;
                // The loop breaks at the first corner outside the bounds, so kPoint reaches 4 only
                // when every corner of this candidate fits.
                for(int k = 0; k < aMatrix.Length; k++) {
                    if(m_chart.m_iMarginLeft + 1 < aMatrix[k].X && aMatrix[k].X < aRight && m_chart.m_iMarginTop + 1 < aMatrix[k].Y && aMatrix[k].Y < aBottom) {
                        kPoint++;
                    } else
                        break;
                }
                if(kPoint == 4) {

                    switch(aMatrixItr) {
                        // The default label shares case 0. Since the outer loop index is 0 to 3,
                        // the four cases cover every iteration.
                        default:
                        case 0:
                            rotationOrigin = new PointFloat(0, 1);
                            var p1 = new PointFloat(aMargin, -aMargin);
                            displacement = rect.LBC();
                            return p1;
                        case 1:
                            rotationOrigin = new PointFloat(0, 0);
                            var p2 = new PointFloat(aMargin, aMargin);
                            displacement = rect.LBC();
                            return p2;
                        case 2:
                            rotationOrigin = new PointFloat(1, 0);
                            var p3 = new PointFloat(-aMargin, aMargin);
                            displacement = rect.LBC();
                            return p3;
                        case 3:
                            rotationOrigin = new PointFloat(1, 1);
                            var p4 = new PointFloat(-aMargin, -aMargin);
                            displacement = rect.LBC();
                            return p4;
                    }
                }
            }

            // When no candidate fits, the method falls back to origin (1, 1) with offset (4, −4).
            // This pairs the origin of case 3 with the offset of case 0.
            rotationOrigin = new PointFloat(1, 1);
            displacement = rect.LBC();
            return new PointFloat(aMargin, -aMargin);
        }
        internal virtual void RenderHaircross(IRenderingEngine engine) { }

        internal virtual void RenderTrackingPoint(IRenderingEngine engine) {
            engine.DrawWithDrawData(m_trackingPointDrawData);
        }

        /// <summary>
        /// Draws nothing unless the last TrackPosition left tracking valid. It then draws, in
        /// order, the haircross, the tracking point, the labels and the result table.
        /// </summary>
        internal virtual void Render(IRenderingEngine engine) {
            if(!m_bTrackingValid) return;
            if(m_bShowHaircross) RenderHaircross(engine);
            if(m_bShowTrackingPoint) RenderTrackingPoint(engine);
            if(m_bShowLabels) RenderLabels(engine);
            // The table is drawn only when it has at least one entry, so an empty table after
            // TrackPosition draws nothing.
            if(m_bShowResultTable && 0 < m_results.m_entries.Count) {
                // An outer border moves the table right and up by the border width. With width 2,
                // a rectangle at (100, 150) moves to (102, 148). Inner and None borders leave it
                // in place.
                float w = (float)m_results.m_border.m_dWidth;
                RectangleRD anProjectLocationRect = m_resultTableRect;
                switch(m_results.m_border.m_style) {
                    case BorderType.Outer:
                        anProjectLocationRect.X += w;
                        anProjectLocationRect.Y -= w;
                        break;
                    case BorderType.None:
                        break;
                    case BorderType.Inner:
                        break;
                }
                // render area & borders
                var aRotationAngle = m_results.m_dRotateAngle;
                // Geometry transforms use the radian value, while the engine draw calls receive
                // the angle in degrees.
                var anRotationAngleR = MathRoutines.DegreesAsRadians(aRotationAngle);


                PointFloat rotationOrigin, finalDisplacement;
                PointFloat aRotationPoint = GetRotationPlacement(anRotationAngleR, ref anProjectLocationRect, out rotationOrigin, out finalDisplacement);

                // The rectangle drawn is shifted left by half its width and down by half its
                // height, then by the placement offset. For example, (102, 148) with size 80×50
                // becomes (62, 173) and, with offset (4, −4), (66, 169).
                var rendPos = anProjectLocationRect;
                rendPos.X -= rendPos.Width / 2;
                rendPos.Y += rendPos.Height / 2;
                rendPos.Location += aRotationPoint;

                // The GDI engine draws through DrawRectangle, and every other engine draws through
                // m_PaintRectangle with one extra false argument.
                if(engine is ElvaRo.RenderingEngines.Gdi.RenderingEngineGDI) {

                    m_chart.DrawRectangle(rendPos, rotationOrigin.ToChartType(), m_results.m_backGround, false, RectangleRD.Empty, aRotationAngle,
                        m_results.m_border.m_style, w, m_results.m_border.m_color1, m_results.m_border.m_color2);
                } else {
                    m_chart.m_PaintRectangle(rendPos, rotationOrigin.ToChartType(), m_results.m_backGround, false, RectangleRD.Empty, aRotationAngle,
                        m_results.m_border.m_style, w, m_results.m_border.m_color1, m_results.m_border.m_color2, false);
                }

                // Finds the content start from the chosen origin fraction, then adds the top and
                // left padding. Origin (0, 1) leaves X and Y unchanged, while origin (1, 0) moves
                // X left by the width and Y down by the height.
                PointFloat aCurrentLocation = anProjectLocationRect.Location;
                aCurrentLocation.X -= rotationOrigin.X * anProjectLocationRect.Width;
                aCurrentLocation.Y += (1f - rotationOrigin.Y) * anProjectLocationRect.Height;
                aCurrentLocation.X += (float)m_results.m_padding.Left;
                aCurrentLocation.Y += (float)m_results.m_padding.Top;

                var rotatedBasePoint = aCurrentLocation;

                // aRowWidth keeps the content's left X and is never reassigned in the loop, so
                // every row starts at the same X.
                var aRelativeRowOrigin = new PointFloat(0.5f, 0.5f);
                var aRowWidth = aCurrentLocation.X;
                for(var rkRndCounter = 0; rkRndCounter < m_results.m_entries.Count; rkRndCounter++) {
                    var rk = m_results.m_entries[rkRndCounter];
                    // Each title box keeps the measured title height plus 8 pixels and spans the
                    // table width minus the left and right padding.
                    var anRenderPosition = rk.TitleBounds;
                    anRenderPosition.X = aRowWidth;
                    anRenderPosition.Y = aCurrentLocation.Y;
                    anRenderPosition.Width = (float)(anProjectLocationRect.Width - m_results.m_padding.Left-m_results.m_padding.Right);
                    anRenderPosition.Height = anRenderPosition.Height + 8f;
                    // The indicator bar is as wide as the table and a quarter of the padded title
                    // height tall.
                    var arrowRndSize = new SizeFloat(anProjectLocationRect.Width, anRenderPosition.Height / 4f);
                    var rkseriesColor = ColorRD.Transparent;
                    var rkultrathinseriescolor = GetIndicatorColor(rk.Series);
                    if(m_results.m_bUseSeriesTitleColor) {
                        rkseriesColor = GetTitleColor(rk.Series);
                    } else {
                        rkseriesColor = m_results.m_textColor;
                    }
                    // The bar is centered horizontally on the title box. Its Y is the title box
                    // center minus the top padding and half the box height, which equals the box's
                    // top edge minus the top padding.
                    var rotatedArrowRndBasePoint = anRenderPosition.Location + new PointFloat(anRenderPosition.Size.Width / 2f, anRenderPosition.Size.Height / 2f);
                    var unrotatedArrowRndBasePoint = new PointFloat(rotatedArrowRndBasePoint.X, (rotatedArrowRndBasePoint.Y - (float)m_results.m_padding.Top) - anRenderPosition.Size.Height / 2f);

                    if(m_bShowColorIndicator) {
                        // Every drawn point gets the same two steps: it is transformed about
                        // finalDisplacement by the radian angle, then moved by the placement
                        // offset. Skipping either step would misplace the point relative to the
                        // rotated background.
                        AxisRoundBase.PointToOriginalRotation(finalDisplacement, ref unrotatedArrowRndBasePoint, anRotationAngleR);
                        unrotatedArrowRndBasePoint += aRotationPoint;

                        engine.DrawRotatedRectBordered(
                            aRelativeRowOrigin,
                            unrotatedArrowRndBasePoint,
                            arrowRndSize,
                            rkultrathinseriescolor,
                            rkultrathinseriescolor,
                            IndicatorArrowType.None,
                            aRotationAngle,
                            IndicatorDirection.None,
                            0,
                            rkultrathinseriescolor,
                            rkultrathinseriescolor
                            );
                    }
                    // Moves 2 pixels down before the title and centers the title text in the
                    // padded title box.
                    aCurrentLocation.X = aRowWidth;
                    aCurrentLocation.Y += 2;
                    rotatedBasePoint = aCurrentLocation + new PointFloat(anRenderPosition.Size.Width / 2f, anRenderPosition.Size.Height / 2f);
                    AxisRoundBase.PointToOriginalRotation(finalDisplacement, ref rotatedBasePoint, anRotationAngleR);
                    rotatedBasePoint += aRotationPoint;
                    var aRowCaptionProps = new TextDrawingProperties(
                        this,
                        null,
                        rk.Title,
                        rotatedBasePoint,
                        m_results.m_titleFontRD,
                        rkseriesColor,
                        CaptionAlignment.Center,
                        CaptionAlignment.Center,
                        aRotationAngle,
                        ref anRenderPosition);
                    aRowCaptionProps.m_rectFTextMeasured = RectangleRD.Empty;

                    engine.DrawRotatedString(aRowCaptionProps);

                    // aTitleBottom marks where the column line starts. Adding height minus 2
                    // cancels the earlier 2-pixel step, so each title advances Y by exactly its
                    // padded height.
                    var aTitleBottom = anRenderPosition.Bottom;
                    aCurrentLocation.Y += anRenderPosition.Height - 2;
                    // When EqualsNext reports true for this row index, only the title is drawn. Items,
                    // the column line and the separator are skipped.
                    if(!m_results.EqualsNext(rkRndCounter)) {
                        // Adds a 2-pixel gap between the title and the first data row.
                        aCurrentLocation.Y += 2;
                        var rowKeyWidth = rk.RowTitleWidth;

                        var colWidth = aRowWidth;
                        // colWidth takes the row's starting X, and X is restored to it after each
                        // row, so it stays at the content left edge. The key text starts 4 pixels
                        // in. Each value then steps right by ValueOffset plus 4 after the key
                        // width, so value positions do not depend on the measured width of the
                        // previous value.
                        foreach(var rowItem in rk.Rows) {
                            colWidth = aCurrentLocation.X;
                            aCurrentLocation.X = colWidth + 4f;
                            var rowItemAnRenderPosition = engine.MeasureString(rowItem.Title, m_results.m_dataRowFontRD);
                            rotatedBasePoint = aCurrentLocation + new PointFloat(rowItemAnRenderPosition.Size.Width / 2f, rowItemAnRenderPosition.Size.Height / 2f);
                            AxisRoundBase.PointToOriginalRotation(finalDisplacement, ref rotatedBasePoint, anRotationAngleR);
                            rotatedBasePoint += aRotationPoint;

                            var aColKeyCaptionProps = new TextDrawingProperties(
                                this,
                                null,
                                rowItem.Title,
                                rotatedBasePoint,
                                m_results.m_dataRowFontRD,
                                rkseriesColor,
                                CaptionAlignment.Center,
                                CaptionAlignment.Center,
                                aRotationAngle,
                                ref rowItemAnRenderPosition);

                            engine.DrawRotatedString(aColKeyCaptionProps);
                            // With a start X of 100, the key is at 104, the first value at 104 +
                            // key width + ValueOffset + 4, and each further value at ValueOffset +
                            // 4 beyond the one before.
                            aCurrentLocation.X += rowKeyWidth;

                            for(int valueItrK = 0; valueItrK < rowItem.Values.Count; valueItrK++) {
                                rowItemAnRenderPosition = engine.MeasureString(rowItem.Values[valueItrK], m_results.m_dataRowFontRD);
                                aCurrentLocation.X += ResultTable.ValueOffset + 4f;

                                rotatedBasePoint = aCurrentLocation + new PointFloat(rowItemAnRenderPosition.Size.Width / 2f, rowItemAnRenderPosition.Size.Height / 2f);
                                AxisRoundBase.PointToOriginalRotation(finalDisplacement, ref rotatedBasePoint, anRotationAngleR);
                                rotatedBasePoint += aRotationPoint;

                                var aValueCaptionProps = new TextDrawingProperties(
                                    this,
                                    null,
                                    rowItem.Values[valueItrK],
                                    rotatedBasePoint,
                                    m_results.m_dataRowFontRD,
                                    rkseriesColor,
                                    CaptionAlignment.Center,
                                    CaptionAlignment.Center,
                                    aRotationAngle,
                                    ref rowItemAnRenderPosition);

                                engine.DrawRotatedString(aValueCaptionProps);
                            }
                            // Moves down by the row's stored height, not by the measured text
                            // height, before the next row.
                            aCurrentLocation.Y += rowItem.Height;
                            aCurrentLocation.X = colWidth;
                        }
                        // The vertical divider sits at the content left plus the key width and
                        // ValueOffset. It runs from the title bottom to the end of the rows and is
                        // drawn at half the border width in the border's first color.
                        colWidth += rowKeyWidth + ResultTable.ValueOffset;
                        PointFloat aColPoint1 = new PointFloat(colWidth, aTitleBottom);
                        PointFloat aColPoint2 = new PointFloat(colWidth, aCurrentLocation.Y);
                        AxisRoundBase.PointToOriginalRotation(finalDisplacement, ref aColPoint1, anRotationAngleR);
                        AxisRoundBase.PointToOriginalRotation(finalDisplacement, ref aColPoint2, anRotationAngleR);
                        aColPoint1 += aRotationPoint;
                        aColPoint2 += aRotationPoint;

                        engine.DrawPolyLine(
                            new[] { aColPoint1, aColPoint2 },
                            (float)(w / 2),
                            SeparatorLineStyle.Solid,
                            1,
                            SeparatorLineFill.None,
                            m_results.m_border.m_color1.Color,
                            LineAnchoring.Mitered
                        );
                        // Adds 2 pixels before the separator line, so the next title starts below
                        // it.
                        aCurrentLocation.Y += 2;

                        // Draws a horizontal separator the width of the title box under each entry
                        // except the last one.
                        if(1 < m_results.m_entries.Count && rkRndCounter < m_results.m_entries.Count - 1) {
                            var aSeparatorLineStart = new PointFloat(anRenderPosition.X, aCurrentLocation.Y);
                            var aSeparatorLineEnd = new PointFloat(anRenderPosition.Right, aCurrentLocation.Y);

                            AxisRoundBase.PointToOriginalRotation(finalDisplacement, ref aSeparatorLineStart, anRotationAngleR);
                            AxisRoundBase.PointToOriginalRotation(finalDisplacement, ref aSeparatorLineEnd, anRotationAngleR);

                            aSeparatorLineStart += aRotationPoint;
                            aSeparatorLineEnd += aRotationPoint;

                            engine.DrawPolyLine(new[] { aSeparatorLineStart, aSeparatorLineEnd }, (float)(w / 2), SeparatorLineStyle.Solid, 1,
                                SeparatorLineFill.None, m_results.m_border.m_color1.Color, LineAnchoring.Mitered);
                        }
                    }
                }
            }
        }

        #endregion

        #region Dispose
        /// <summary>
        /// When disposing is true, owned styles, font, table and draw data are disposed, with the
        /// tracking point bitmaps deleted before their style. The references are nulled in both
        /// cases, so later code finds no disposed objects. The base class is disposed last.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(m_trackingPointStyle != null) {
                    m_trackingPointStyle.DeleteBitmaps();
                    m_trackingPointStyle.Dispose();
                }
                if(m_labelBorderStyle != null) m_labelBorderStyle.Dispose();
                if(m_labelFill != null) m_labelFill.Dispose();
                if(m_labelFont != null) m_labelFont.Dispose();
                if(m_results != null) m_results.Dispose();
                if(m_cursorDrawData != null) m_cursorDrawData.Dispose();
                if(m_trackingPointDrawData != null) m_trackingPointDrawData.Dispose();
            }
            m_trackingPointStyle = null;
            m_labelBorderStyle = null;
            m_labelFill = null;
            m_labelFont = null;
            m_results = null;
            m_cursorDrawData = null;
            m_trackingPointDrawData = null;
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Rebuilds the non-serialized engine font from the deserialized WPF label font, which is
        /// expected to be non-null here.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context) {
            m_labelEngineFont = m_labelFont.ToSharedFont();
        }

        /// <summary>
        /// The cursor appears as empty text wherever ToString is used.
        /// </summary>
        public override string ToString() {
            return "";
        }

        #region DependencyProperty SetCallback - SnapToNearestDataPoint
        /// <summary>
        /// This callback and the similar ones below skip the update when the field already holds
        /// the value. SyncDependencyProperties therefore causes no redraw, and any real change
        /// triggers one.
        /// </summary>
        static void OnSnapToNearestDataPointChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            bool bNewValue = (bool)e.NewValue;
            if(cursor.m_bSnapToNearestDataPoint == bNewValue) return;

            cursor.m_bSnapToNearestDataPoint = bNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - ShowLabels
        static void OnShowLabelsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            bool bNewValue = (bool)e.NewValue;
            if(cursor.m_bShowLabels == bNewValue) return;

            cursor.m_bShowLabels = bNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - ShowColorIndicator
        static void OnShowColorIndicatorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            bool bNewValue = (bool)e.NewValue;
            if(cursor.m_bShowColorIndicator == bNewValue) return;

            cursor.m_bShowColorIndicator = bNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - ShowTag
        static void OnShowTagChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            bool bNewValue = (bool)e.NewValue;
            if(cursor.m_bShowTag == bNewValue) return;

            cursor.m_bShowTag = bNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - strTag
        /// <summary>
        /// Strings are compared by value, so setting an equal but separate string does not
        /// invalidate the chart.
        /// </summary>
        static void OnTagTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            string strNewValue = e.NewValue as string;
            if(cursor.m_strTag == strNewValue) return;

            cursor.m_strTag = strNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - ShowTrackingPoint
        static void OnShowTrackingPointChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            bool bNewValue = (bool)e.NewValue;
            if(cursor.m_bShowTrackingPoint == bNewValue) return;
            cursor.m_bShowTrackingPoint = bNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - ShowHaircross
        static void OnShowHaircrossChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            bool bNewValue = (bool)e.NewValue;
            if(cursor.m_bShowHaircross == bNewValue) return;

            cursor.m_bShowHaircross = bNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - ShowResultTable
        static void OnShowResultTableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            bool bNewValue = (bool)e.NewValue;
            if(cursor.m_bShowResultTable == bNewValue) return;

            cursor.m_bShowResultTable = bNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - TrackingPointStyle
        /// <summary>
        /// Assigns the new style without disposing the previous one, unlike SetTrackingPointStyle.
        /// When the current field is null, it always assigns and redraws.
        /// </summary>
        internal static void OnTrackingPointStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            var pointStyle = (PointShapeStyle)e.NewValue;
            if(cursor.m_trackingPointStyle != null && cursor.m_trackingPointStyle == pointStyle) return;

            cursor.m_trackingPointStyle = pointStyle;
            cursor.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - LabelFont
        /// <summary>
        /// Updates both the WPF font and the engine font, and does not dispose the previous font,
        /// unlike SetLabelFont. The early return also requires an existing engine font, so a null
        /// engine font is rebuilt even for the same WPF font.
        /// </summary>
        static void OnLabelFontChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            DataCursor m = (DataCursor)sender;
            WpfFont newFont = (WpfFont)e.NewValue;
            if(m.m_labelEngineFont != null && m.m_labelFont == newFont) return;

            m.m_labelFont = newFont;
            m.m_labelEngineFont = newFont.ToSharedFont();
            m.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - ResultsTable
        /// <summary>
        /// Replaces the table reference without disposing the previous table, unlike SetResults.
        /// </summary>
        static void OnResultsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var m = (DataCursor)sender;
            var newResults = (ResultTable)e.NewValue;
            if(m.m_results != null && m.m_results == newResults) return;

            m.m_results = newResults;
            m.InvalidateChart(0, null);
        }
        #endregion

        #region DependencyProperty SetCallback - Visible
        /// <summary>
        /// The field read by IsActive. Changing it redraws the chart, but Render itself does not
        /// check it.
        /// </summary>
        static void OnVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var cursor = (DataCursor)sender;
            bool bNewValue = (bool)e.NewValue;
            if(cursor.m_bVisible == bNewValue) return;

            cursor.m_bVisible = bNewValue;
            cursor.InvalidateChart(0, null);
        }
        #endregion

    }
}
