/*
 * Computes the size and position of each legend box in an XY view. Layout passes the view to each
 * box and measures it, turning the series and intensity items it lists into a grid of rows and
 * columns with a row height, column width and optional intensity-scale geometry, all stored in the
 * box and its mtxte object. It then totals the space each chart edge and each graph slot must
 * reserve, and positions every box from its anchor, its drag state or its stored place. The static
 * helpers measure palette labels, intensity scales and anchor positions. They are shared with
 * SizeAndPositionLegendBox, which sizes and places a box on a LanneRen chart in a single call.
 * State kept between calls sits in the reserved-space fields, the last chart size, and the fields
 * of each box.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM;

/// <summary>
/// Keeps the reserved-space results and the last chart size between layout passes. The instance
/// methods read m_view, which only Layout sets and Clear drops, so UpdateReservedSpace and the
/// private helpers work only after Layout has stored a view.
/// </summary>
class LegendBoxXYLayout
{
    /// <summary>
    /// Set at the start of every Layout call and read by the instance helpers, which take the view
    /// from here instead of as a parameter.
    /// </summary>
    private ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY m_view;
    internal const string CategoryFreeformLines = "Freeform lines";
    internal const string CategoryPointLines = "Point lines";
    internal const string CategorySampleData = "Sample data";
    internal const string CategorySampleDataBlock = "Sample data block";
    internal const string CategoryConstantLines = "Constant lines";
    internal const string CategoryBars = "Bars";
    internal const string CategoryBands = "Bands";
    internal const string CategoryAreas = "Areas";
    internal const string CategoryHighLows = "High/Low's";
    internal const string CategoryIntensityGrids = "Intensity grids";
    internal const string CategoryIntensityMeshes = "Intensity meshes";
    internal const string CategoryPolygons = "Polygons";
    internal const string CategoryPersistenceLayers = "Persistence layers";
    internal const string CategoryStock = "Stock";
    internal const string CategoryLineCollection = "Line Collection";
    internal const string CategoryImageLayer = "ImageLayer";
    internal const string CategoryLiteLineSeries = "Lite line series";
    internal const string CategoryLiteFreeformLineSeries = "Lite freeform line series";
    internal const string CategoryDigitalLineSeries = "Digital line series";
    internal const int ItemGap = 4;
    /// <summary>
    /// Integer copies of the width and height last passed to MeasureLegendBox or PositionLegendBox.
    /// The (int) casts drop any fractional part, so a width of 799.6 is kept as 799.
    /// </summary>
    private int m_chartWidth = default;
    private int m_chartHeight = default;
    /// <summary>
    /// Per-edge reservations built by UpdateReservedSpace. Top and bottom hold the tallest box
    /// anchored there; left and right hold the widest box anchored at the side centers. They are
    /// rebuilt only while the view's auto-space flag is on, and otherwise keep whatever they held
    /// before.
    /// </summary>
    internal float m_reservedTop = default;
    internal float m_reservedRight = default;
    internal float m_reservedBottom = default;
    internal float m_reservedLeft = default;
    /// <summary>
    /// Reservations for boxes placed inside the graph. There is one slot per Y axis segment
    /// (Segmented), one per Y axis (Stacked), or a single slot (Layered), and GetSegmentIndex picks
    /// the slot. Each slot holds the tallest box anchored at the top or bottom of that part.
    /// </summary>
    internal float[] m_reservedGraphTop = default;
    internal float[] m_reservedGraphBottom = default;
    internal float m_reservedSpace = default;
    /// <summary>
    /// Starts at double.MinValue, so the first PositionLegendBox call always sees a changed size
    /// and anchors the box. After that these fields hold the last height and width the method saw,
    /// and Clear does not reset them.
    /// </summary>
    private double m_lastHeight = -1.7976931348623157E+308;
    private double m_lastWidth = -1.7976931348623157E+308;
    public LegendBoxXYLayout()
    {
    }
    /// <summary>
    /// Runs two passes over the boxes. The first passes the view to each box and measures it; the
    /// second positions it. PositionLegendBox reads the width and height the first pass stored in
    /// mtxte, so every box must be measured before any is placed. UpdateReservedSpace follows each
    /// pass. A null or empty list returns at once and leaves the earlier reserved values in place.
    /// </summary>
    public void Layout(ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY view, ElvaRo.WPF.ChartingMVVM.LanneRen.wjugf measureText, double width, double height, int margin, float scale)
    {
        // Stored for the instance helpers below, which read the view from this field.
        m_view = view;
        if (m_view.m_listLegendBoxes == null || m_view.m_listLegendBoxes.Count < 1)
            return;
        for (int index = 0; index < m_view.m_listLegendBoxes.Count; index++)
        {
            // muegn receives the view before the box is measured. It runs for every non-null box
            // on every layout pass, whether or not the box is visible.
            if (m_view.m_listLegendBoxes[index] != null)
                m_view.m_listLegendBoxes[index].muegn(m_view);
            // The scaled checkbox size goes into mtxgo, which the measuring, location and width
            // helpers read as the checkbox width. Example: a base of 12 at scale 1.5 gives
            // (int)18.0 = 18, and at scale 1.1 gives (int)13.2 = 13.
            if (m_view.m_listLegendBoxes[index] != null)
                m_view.m_listLegendBoxes[index].mtxgo = (int)(m_view.m_listLegendBoxes[index].m_iLegendBoxCheckBoxSizeBase * scale);
            // Also called for null entries. MeasureLegendBox stores the chart size and then
            // returns false before it reads any box state.
            MeasureLegendBox(index, measureText, width, height, margin, scale);
        }
        // Totals the reserved space from the sizes the measuring pass just stored in each box's
        // mtxte.
        UpdateReservedSpace();
        for (int index = 0; index < m_view.m_listLegendBoxes.Count; index++)
            PositionLegendBox(index, measureText, width, height, margin);
        UpdateReservedSpace();
    }
    /// <summary>
    /// Only drops the view reference. The reserved sizes and the last seen chart size stay, so the
    /// next Layout compares its size against the one seen before Clear.
    /// </summary>
    public void Clear()
    {
        m_view = null;
    }
    /// <summary>
    /// Does nothing unless the view's m_bAutoSpaceLegendBoxes is true. Each edge takes the largest
    /// box anchored there, not the sum, so two top boxes 30 and 40 high reserve 40. The graph
    /// arrays are reallocated on each call, so their slots restart at zero.
    /// </summary>
    public void UpdateReservedSpace()
    {
        if (m_view.m_bAutoSpaceLegendBoxes)
        {
            m_reservedTop = 0.0f;
            m_reservedRight = 0.0f;
            m_reservedBottom = 0.0f;
            m_reservedLeft = 0.0f;
            bool hasGraphSpace = false;
            // Layered is the default when the view has no axis layout object. In that case the
            // arrays are set to null below and hasGraphSpace stays false.
            ElvaRo.WPF.ChartingMVVM.YAxesLayout axesLayout = ElvaRo.WPF.ChartingMVVM.YAxesLayout.Layered;
            if (m_view.m_axisLayout != null)
            {
                axesLayout = m_view.m_axisLayout.m_YAxesLayout;
                // Segmented needs at least one segment and Stacked at least one Y axis. When those
                // lists are null or empty, hasGraphSpace stays false and the arrays keep the
                // values from the previous call.
                if (axesLayout == ElvaRo.WPF.ChartingMVVM.YAxesLayout.Segmented && m_view.m_axisLayout.m_listYAxisSegments != null && 0 < m_view.m_axisLayout.m_listYAxisSegments.Count)
                {
                    m_reservedGraphTop = new float[m_view.m_axisLayout.m_listYAxisSegments.Count];
                    m_reservedGraphBottom = new float[m_view.m_axisLayout.m_listYAxisSegments.Count];
                    hasGraphSpace = true;
                }
                else if (axesLayout == ElvaRo.WPF.ChartingMVVM.YAxesLayout.Layered)
                {
                    m_reservedGraphTop = new float[1];
                    m_reservedGraphBottom = new float[1];
                    hasGraphSpace = true;
                }
                else if (axesLayout == ElvaRo.WPF.ChartingMVVM.YAxesLayout.Stacked && m_view.m_listYAxes != null && 0 < m_view.m_listYAxes.Count)
                {
                    m_reservedGraphTop = new float[m_view.m_listYAxes.Count];
                    m_reservedGraphBottom = new float[m_view.m_listYAxes.Count];
                    hasGraphSpace = true;
                }
            }
            else
            {
                // Without an axis layout there are no graph slots. hasGraphSpace stays false, so
                // boxes anchored inside the graph reserve nothing.
                m_reservedGraphTop = null;
                m_reservedGraphBottom = null;
            }
            if (m_view.m_listLegendBoxes != null)
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY legendBox in m_view.m_listLegendBoxes)
                {
                    if (legendBox == null)
                        continue;
                    // mtwvl is the height MeasureLegendBox stored, and top and bottom reservations
                    // add the border on both sides to it. Example: height 60 with border 2
                    // reserves 64. Left and right reservations use the stored width mtwvk with no
                    // border added.
                    int boxHeight = legendBox.mtxte.mtwvl + legendBox.m_iBorderWidth * 2;
                    // Positions without a case here, such as Manual, reserve no space on any edge.
                    switch (legendBox.m_position)
                    {
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopLeft:
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopCenter:
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopRight:
                            if (m_reservedTop < boxHeight)
                                m_reservedTop = boxHeight;
                            break;
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomLeft:
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomCenter:
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomRight:
                            if (m_reservedBottom < boxHeight)
                                m_reservedBottom = boxHeight;
                            break;
                        // LeftCenter and RightCenter reserve under every axis layout. The
                        // GraphLeftMarginCenter and GraphRightMarginCenter cases reserve the same
                        // width only when graph slots exist.
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.LeftCenter:
                            if (m_reservedLeft < legendBox.mtxte.mtwvk)
                                m_reservedLeft = legendBox.mtxte.mtwvk;
                            break;
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphLeftMarginCenter:
                            if (hasGraphSpace && m_reservedLeft < legendBox.mtxte.mtwvk)
                                m_reservedLeft = legendBox.mtxte.mtwvk;
                            break;
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.RightCenter:
                            if (m_reservedRight < legendBox.mtxte.mtwvk)
                                m_reservedRight = legendBox.mtxte.mtwvk;
                            break;
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphRightMarginCenter:
                            if (hasGraphSpace && m_reservedRight < legendBox.mtxte.mtwvk)
                                m_reservedRight = legendBox.mtxte.mtwvk;
                            break;
                        // Boxes anchored at the top or bottom of the graph go into the slot of
                        // their segment or axis. When hasGraphSpace is false nothing is reserved,
                        // and the possibly null arrays are never indexed.
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphTopLeft:
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphTopCenter:
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphTopRight:
                            if (hasGraphSpace)
                            {
                                int topSegment = GetSegmentIndex(axesLayout, legendBox);
                                if (m_reservedGraphTop[topSegment] < boxHeight)
                                    m_reservedGraphTop[topSegment] = boxHeight;
                            }
                            break;
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphBottomLeft:
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphBottomCenter:
                        case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphBottomRight:
                            if (hasGraphSpace)
                            {
                                int bottomSegment = GetSegmentIndex(axesLayout, legendBox);
                                if (m_reservedGraphBottom[bottomSegment] < boxHeight)
                                    m_reservedGraphBottom[bottomSegment] = boxHeight;
                            }
                            break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Layered always maps to slot 0. Stacked uses the box's index only within the Y axis count and
    /// otherwise falls back to 0. Segmented uses the box's index only within the segment count and
    /// otherwise falls back to 0.
    /// </summary>
    private int GetSegmentIndex(ElvaRo.WPF.ChartingMVVM.YAxesLayout axesLayout, ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY legendBox)
    {
        if (axesLayout == ElvaRo.WPF.ChartingMVVM.YAxesLayout.Layered)
            return 0;
        else if (axesLayout == ElvaRo.WPF.ChartingMVVM.YAxesLayout.Stacked)
        {
            if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < m_view.m_listYAxes.Count)
                return legendBox.m_iSegmentIndex;
        }
        else if (axesLayout == ElvaRo.WPF.ChartingMVVM.YAxesLayout.Segmented && 0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < m_view.m_axisLayout.m_listYAxisSegments.Count)
            return legendBox.m_iSegmentIndex;
        return 0;
    }
    /// <summary>
    /// Measures one box and writes its size and grid into the box and its mtxte object, returning
    /// true only for a visible box. The steps run in this order: text metrics and row height,
    /// intensity items and scale geometry, rows and columns, interaction state, then the final size
    /// with scroll bars and minimum clamps. A hidden box still gets a new mtxte before returning
    /// false, and UpdateReservedSpace reads that object for every non-null box.
    /// </summary>
    private bool MeasureLegendBox(int legendBoxIndex, ElvaRo.WPF.ChartingMVVM.LanneRen.wjugf measureText, double width, double height, int margin, float scale)
    {
        // The chart size is cached because CalculateRowsAndColumns takes it as the width and
        // height limits for the spanning layouts.
        m_chartWidth = (int)width;
        m_chartHeight = (int)height;
        ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY legendBox = m_view.m_listLegendBoxes[legendBoxIndex];
        if (legendBox == null)
            return false;
        jjkol titleFont = legendBox.m_fontSeriesTitle;
        // textHeight is the value jjkul.mtwwm returns for the series-title font. It is passed into
        // the new mtxte and is the base of the row height.
        int textHeight = jjkul.mtwwm(titleFont, measureText);
        legendBox.mtxte = new jjkum(legendBox, measureText, scale, textHeight);
        if (!legendBox.m_bVisible)
            return false;
        int titleHeight = 0;
        int unitsHeight = 0;
        int labelHeight = 0;
        float itemWidth = 0;
        int itemHeight = 0;
        int titleLineCount = 0;
        ElvaRo.WPF.ChartingMVVM.PointInt titleLocation;
        titleLocation = default(ElvaRo.WPF.ChartingMVVM.PointInt);
        ElvaRo.WPF.ChartingMVVM.PointInt scaleLocation;
        scaleLocation = default(ElvaRo.WPF.ChartingMVVM.PointInt);
        ElvaRo.WPF.ChartingMVVM.PointInt unitsLocation;
        unitsLocation = default(ElvaRo.WPF.ChartingMVVM.PointInt);
        jjkol categoryFont = legendBox.m_fontCategory;
        jjkol unitsFont = legendBox.m_fontUnitsText;
        jjkol valueFont = legendBox.m_fontValueText;
        // The gap scales with the layout scale and is truncated: scale 1.5 gives 6, and scale 1.1
        // gives (int)4.4 = 4.
        int gap = (int)(4 * scale);
        // Example: textHeight 14 and gap 6 give a row of 20. With categorization on, the row
        // becomes the larger of the title and category text heights without the gap, so max(14,
        // 16) = 16.
        int rowHeight = textHeight + gap;
        if (legendBox.m_enumCategorization != ElvaRo.WPF.ChartingMVVM.LegendBoxCategorization.None)
            rowHeight = Math.Max(textHeight, jjkul.mtwwm(categoryFont, measureText));
        // Checkboxes or icons raise the row to at least the checkbox size plus the gap. A checkbox
        // of 18 with gap 6 gives 24.
        if (legendBox.m_bShowCheckboxes || legendBox.m_bShowIcons)
            rowHeight = Math.Max(rowHeight, legendBox.mtxgo + gap);
        // The persistent layer list is created on demand so that the count and AddRange below can
        // read it. PositionLegendBox has the same guard.
        if (m_view.mtxxp == null)
            m_view.mtxxp = new List<PersistentSeriesRenderingLayerBase>();
        // The items are this box's intensity series from mtxyv followed by every persistent layer
        // in mtxxp, with no legend box index filter on the layers. PositionLegendBox builds the
        // same list and stores it in mtxte.mtwwo.
        var intensitySeries = new List<ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase>(m_view.mtxyv(legendBoxIndex));
        var items = new List<object>(intensitySeries.Count + m_view.mtxxp.Count);
        items.AddRange(intensitySeries);
        items.AddRange(m_view.mtxxp.ToArray());
        int persistentLayerCount = 0;
        // The intensity scale is measured only when the box has a visible scale object and at
        // least one item. Otherwise only title line counts are gathered from the items.
        bool showScale = legendBox.m_legendBoxIntensityScale != null && legendBox.m_legendBoxIntensityScale.m_bVisible && 0 < items.Count;
        // Stays true unless some series from mtxyw is shown in the legend and is not an intensity
        // series. UpdateIntensityItemWidth uses it to decide whether vertical layouts leave room
        // for an icon.
        bool onlyIntensitySeries = true;
        System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY> series = m_view.mtxyw(legendBoxIndex);
        foreach (var seriesItem in series)
        {
            if (!(seriesItem is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase) && seriesItem.m_bShowInLegendBox)
            {
                onlyIntensitySeries = false;
                break;
            }
        }
        if (0 < items.Count)
        {
            // These accumulators go by ref into MeasureIntensityScale for every item. Extents and
            // maximum label widths end as maxima across items. minLabelWidth, lastLabelWidth and
            // minLabelHeight end with the last value set. itemHeight is overwritten each time, so
            // it ends with the last measured item's height.
            int titleWidth = 0;
            int unitsWidth = 0;
            int maxMinLabelWidth = 0;
            int minLabelWidth = 0;
            int maxLastLabelWidth = 0;
            int minLabelHeight = 0;
            int lastLabelWidth = 0;
            int scaleBorder = legendBox.m_legendBoxIntensityScale.m_iScaleBorderWidth * 2;
            bool hasLabels = false;
            foreach (object item in items)
            {
                ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette = null;
                ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title = null;
                string unitsText = "";
                // Intensity series hidden from the legend, and persistent layers with
                // m_bShowTextInLegendBox off, are skipped. Each persistent intensity layer is
                // counted before that test, so persistentLayerCount includes the hidden ones.
                // Items of any other type are skipped.
                if (item is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensityItem = item as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
                    if (!intensityItem.m_bShowInLegendBox)
                        continue;
                    palette = intensityItem.m_palette;
                    title = intensityItem.m_title;
                    unitsText = intensityItem.m_strUnitsText;
                }
                else if (item is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    persistentLayerCount++;
                    ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = item as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                    if (!intensityLayer.m_bShowTextInLegendBox)
                        continue;
                    palette = intensityLayer.m_palette;
                    title = intensityLayer.m_titleItem.mtzne;
                    unitsText = intensityLayer.m_strUnitsText;
                }
                else
                    continue;
                if (showScale)
                {
                    MeasureIntensityScale(legendBox, legendBox.m_legendBoxIntensityScale, onlyIntensitySeries, legendBox.m_layout, 4, titleFont, unitsFont, valueFont, scaleBorder, item, palette, title, unitsText, measureText, ref titleWidth, ref titleHeight, ref unitsWidth, ref unitsHeight, ref maxMinLabelWidth, ref labelHeight, ref minLabelWidth, ref maxLastLabelWidth, ref minLabelHeight, ref lastLabelWidth, ref itemWidth, ref itemHeight, ref titleLineCount);
                    // hasLabels is ORed across items, so one palette with labels makes
                    // CalculateScaleLocations apply label offsets for the whole box.
                    hasLabels = hasLabels | HasPaletteLabels(palette);
                }
                else
                {
                    // Without a scale, only the number of title lines is kept. A title "A\nB\nC"
                    // splits on '\n' into 3 lines and raises titleLineCount to at least 3.
                    string[] titleLines = title.m_strTitleText.Split('\n');
                    if (titleLineCount < titleLines.Length)
                        titleLineCount = titleLines.Length;
                }
            }
            if (showScale)
            {
                // Locations are computed once per box from the combined maxima, so the single
                // title, scale and units position stored in mtxte serves all items of the box.
                CalculateScaleLocations(legendBox, legendBox.m_legendBoxIntensityScale, titleWidth, titleHeight, unitsWidth, unitsHeight, maxMinLabelWidth, labelHeight, minLabelWidth, maxLastLabelWidth, minLabelHeight, lastLabelWidth, (int)itemWidth, itemHeight, hasLabels, unitsFont, scaleBorder, measureText, ref titleLocation, ref scaleLocation, ref unitsLocation);
            }
            else if (legendBox.m_bShowCheckboxes)
            {
                // Checkbox layout without a scale: the title starts 8 pixels right of the checkbox
                // and is centered in the row using integer halves. Example: rowHeight 24 and
                // textHeight 14 give Y = 12 - 7 = 5.
                titleLocation.X = legendBox.mtxgo + 8;
                titleLocation.Y = rowHeight / 2 - textHeight / 2;
            }
        }
        // The margin parameter matters only for this floor, 5 plus twice the margin (13 for margin
        // 4). The row also grows to the measured intensity item height.
        rowHeight = Math.Max(rowHeight, 5 + margin * 2);
        rowHeight = Math.Max(rowHeight, itemHeight);
        int columns = 1;
        int rows = 1;
        int columnWidth = 1;
        // rows, columns and columnWidth start at 1 and are updated by ref. columnWidth only grows
        // inside, so 1 is its floor, and vertical layouts without spanning leave columns at 1.
        CalculateRowsAndColumns(legendBox, m_view, m_chartWidth, m_chartHeight, series, measureText, (int)itemWidth, titleFont, categoryFont, rowHeight, items, persistentLayerCount, legendBoxIndex, ref columns, ref rows, ref columnWidth);
        // From here on, margin is the inner padding used for the box size: the border width plus
        // 5, so border 1 gives 6. This replaces the value passed in.
        margin = legendBox.m_iBorderWidth + 5;
        // A drag in progress switches the box to Manual positioning through mtyxj. A mouse resize
        // on an auto-sized box, when mouse resize is allowed, turns auto size off, calls mtxgr,
        // changes HorizontalRowSpan to Horizontal and VerticalColumnSpan to Vertical, and writes
        // the layout back to its property.
        if (legendBox.mtwlw == ElvaRo.WPF.ChartingMVVM.UserInteractiveObject.InteractionState.Drag)
            legendBox.mtyxj(ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.Manual);
        else if (legendBox.m_bAllowMouseResize && legendBox.mtwlw == ElvaRo.WPF.ChartingMVVM.UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
        {
            legendBox.m_bAutoSize = false;
            legendBox.mtxgr();
            if (legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.HorizontalRowSpan)
                legendBox.m_layout = ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.Horizontal;
            else if (legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.VerticalColumnSpan)
                legendBox.m_layout = ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.Vertical;
            // mtxgp is raised only around the SetCurrentValue call and lowered right after.
            // SetCurrentValue changes the property's effective value without replacing its binding
            // or local value source.
            legendBox.mtxgp = true;
            legendBox.SetCurrentValue(LegendBoxBase.LayoutProperty, legendBox.m_layout);
            legendBox.mtxgp = false;
        }
        int boxHeight = 0;
        int boxWidth = 0;
        // Auto size makes the box the grid plus padding on both sides. Example: 3 rows of 20 with
        // margin 6 give 60 + 12 = 72. mtxgj and mtxgi are set, so after a later switch to fixed
        // size the stored dimensions are reused.
        if (legendBox.m_bAutoSize)
        {
            boxHeight = rows * rowHeight + 2 * margin;
            boxWidth = columns * columnWidth + 2 * margin;
            legendBox.mtxgj = true;
            legendBox.mtxgi = true;
        }
        else
        {
            // Fixed size computes each dimension from the content only while its flag is clear,
            // and then sets the flag. Otherwise it takes the box's stored m_iHeight or m_iWidth,
            // so an existing size survives later layout passes.
            int currentHeight, currentWidth;
            currentWidth = 0;
            currentHeight = 0;
            if (!legendBox.mtxgj)
            {
                boxHeight = rows * rowHeight + 2 * margin;
                currentHeight = boxHeight;
                legendBox.mtxgj = true;
            }
            else
                currentHeight = legendBox.m_iHeight;
            if (!legendBox.mtxgi)
            {
                boxWidth = columns * columnWidth + 2 * margin;
                currentWidth = boxWidth;
                legendBox.mtxgi = true;
            }
            else
                currentWidth = legendBox.m_iWidth;
            // Content size is always the full grid, whatever the box size. It is compared with the
            // space left inside the border and the scroll bars.
            int contentHeight = rows * rowHeight + 2 * margin;
            int contentWidth = columns * columnWidth + 2 * margin;
            int horizontalScrollBarHeight = 0;
            int verticalScrollBarWidth = 0;
            // Scroll bar thickness counts only for the bars this visibility setting shows: the
            // bar's size plus its border on both sides, truncated to int.
            switch (legendBox.m_scrollBarVisibility)
            {
                case ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    {
                        horizontalScrollBarHeight = 0;
                        verticalScrollBarWidth = 0;
                        break;
                    }
                case ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                    {
                        horizontalScrollBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        verticalScrollBarWidth = 0;
                        break;
                    }
                case ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                    {
                        horizontalScrollBarHeight = 0;
                        verticalScrollBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    }
                case ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                    {
                        horizontalScrollBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        verticalScrollBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    }
            }
            // Vertical scrolling applies when the content minus borders is taller than the box
            // minus borders and the horizontal bar. Example: content 72, border 1, box 50, bar 10
            // gives 70 > 38, so the maximum becomes 69 and the page size 38. When it fits, the
            // value goes back to 0 and the page size becomes maximum + 1, covering the whole
            // range.
            if (contentHeight - 2 * legendBox.m_iBorderWidth > currentHeight - (2 * legendBox.m_iBorderWidth + horizontalScrollBarHeight))
            {
                legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(contentHeight - 2 * legendBox.m_iBorderWidth - 1);
                legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(currentHeight - (2 * legendBox.m_iBorderWidth + horizontalScrollBarHeight));
            }
            else
            {
                legendBox.m_verticalScrollBar.m_dValue = (double)0;
                legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
            }
            // Same test across the width, with the vertical bar's width removed from the available
            // space.
            if (contentWidth - 2 * legendBox.m_iBorderWidth > currentWidth - (2 * legendBox.m_iBorderWidth + verticalScrollBarWidth))
            {
                legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(contentWidth - 2 * legendBox.m_iBorderWidth - 1);
                legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(currentWidth - (2 * legendBox.m_iBorderWidth + verticalScrollBarWidth));
            }
            else
            {
                legendBox.m_horizontalScrollBar.m_dValue = (double)0;
                legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
            }
            boxHeight = currentHeight;
            boxWidth = currentWidth;
        }
        // Both sizing paths are clamped to LegendBoxXY.MinWidth and MinHeight before being stored,
        // so a box with no entries still gets those dimensions.
        if (boxWidth < LegendBoxXY.MinWidth)
            boxWidth = LegendBoxXY.MinWidth;
        if (boxHeight < LegendBoxXY.MinHeight)
            boxHeight = LegendBoxXY.MinHeight;
        // The size goes to the box fields and to the Height and Width properties, inside the same
        // mtxgp bracket used for the layout above.
        legendBox.m_iHeight = boxHeight;
        legendBox.m_iWidth = boxWidth;
        legendBox.mtxgp = true;
        legendBox.SetCurrentValue(LegendBoxBase.HeightProperty, boxHeight);
        legendBox.SetCurrentValue(LegendBoxBase.WidthProperty, boxWidth);
        legendBox.mtxgp = false;
        // mtxte receives the results. The stored width mtwvk and height mtwvl are read by
        // UpdateReservedSpace and PositionLegendBox. The grid, text metrics, title line count and
        // the three intensity-scale locations are stored beside them.
        legendBox.mtxte.mtwvk = boxWidth;
        legendBox.mtxte.mtwvl = boxHeight;
        legendBox.mtxte.mtwvp = columns;
        legendBox.mtxte.mtwvn = rows;
        legendBox.mtxte.mtwvo = rowHeight;
        legendBox.mtxte.mtwvq = columnWidth;
        legendBox.mtxte.mtwvr = textHeight;
        legendBox.mtxte.mtwvs = titleLineCount;
        legendBox.mtxte.mtwvu = titleHeight;
        legendBox.mtxte.mtwwi = scaleLocation;
        legendBox.mtxte.mtwwh = titleLocation;
        legendBox.mtxte.mtwwj = unitsLocation;
        return true;
    }
    /// <summary>
    /// Places one visible box and records its pixel position, matching axis values, and the series,
    /// items and fonts it collected into the box and its mtxte. After a chart size change, a box
    /// with mtwmu keeps its stored mtxgf/mtxge position and any other box is anchored. With an
    /// unchanged size, an mtwmu box follows a drag or keeps its place and writes it to its offset,
    /// while other boxes are anchored again.
    /// </summary>
    private void PositionLegendBox(int legendBoxIndex, ElvaRo.WPF.ChartingMVVM.LanneRen.wjugf measureText, double width, double height, int margin)
    {
        m_chartWidth = (int)width;
        m_chartHeight = (int)height;
        ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY legendBox = m_view.m_listLegendBoxes[legendBoxIndex];
        if (legendBox == null)
            return;
        if (!legendBox.m_bVisible)
            return;
        // m_bApplyZIndex is cleared while mtxyw and mtxyv collect the series, then restored right
        // after, so the change does not outlive this method.
        bool applyZIndex = m_view.m_bApplyZIndex;
        m_view.m_bApplyZIndex = false;
        System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY> series = m_view.mtxyw(legendBoxIndex);
        jjkol titleFont = legendBox.m_fontSeriesTitle;
        jjkol categoryFont = legendBox.m_fontCategory;
        if (m_view.mtxxp == null)
            m_view.mtxxp = new List<PersistentSeriesRenderingLayerBase>();
        var intensitySeries = new List<ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase>(m_view.mtxyv(legendBoxIndex));
        var items = new List<object>(intensitySeries.Count + m_view.mtxxp.Count);
        items.AddRange(intensitySeries);
        items.AddRange(m_view.mtxxp.ToArray());
        m_view.m_bApplyZIndex = applyZIndex;
        int x = 0;
        int y = 0;
        double valueX, valueY;
        ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis;
        ElvaRo.WPF.ChartingMVVM.Axes.AxisY yAxis;
        // m_lastHeight and m_lastWidth are shared by all boxes and updated by the first box placed
        // after a size change, so later boxes in the same pass take the else branch. Boxes without
        // mtwmu are anchored on both branches; the branches differ in the view passed to
        // CalculatePosition and in how mtwmu boxes are handled.
        if (m_lastHeight != height || m_lastWidth != width)
        {
            if (legendBox.mtwmu)
            {
                x = legendBox.mtxgf;
                y = legendBox.mtxge;
            }
            else
            {
                // Anchor position with no offset, margin or extra spacing. The measured width and
                // height from mtxte decide where right- and bottom-aligned boxes land.
                ElvaRo.WPF.ChartingMVVM.PointInt position = CalculatePosition(legendBox.m_position, m_view, 0, 0, 0, legendBox.m_shadow, legendBox.mtxte.mtwvk, legendBox.mtxte.mtwvl, m_chartWidth, m_chartHeight);
                x = position.X;
                y = position.Y;
                // A visible chart title moves top-anchored boxes down by its height when its
                // alignment value is 0 to 4, and bottom-anchored boxes up when it is 7 to 11.
                // Other alignment values and other anchors leave y unchanged. Example: a 30-pixel
                // title with alignment 2 moves a TopRight box from y 0 to 30.
                ElvaRo.WPF.ChartingMVVM.LanneRen chart = m_view.mtucu as ElvaRo.WPF.ChartingMVVM.LanneRen;
                if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
                {
                    int titleAlign = (int)chart.m_title.m_enumAlign;
                    if ((legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopLeft || legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopCenter || legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopRight) && 0 <= titleAlign && titleAlign <= 4)
                        y += (int)chart.m_title.mtznu.Height;
                    else if ((legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomLeft || legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomCenter || legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomRight) && 7 <= titleAlign && titleAlign <= 11)
                        y -= (int)chart.m_title.mtznu.Height;
                }
            }
            m_lastHeight = height;
            m_lastWidth = width;
        }
        else
        {
            if (legendBox.mtwmu)
            {
                if (legendBox.mtwlw == ElvaRo.WPF.ChartingMVVM.UserInteractiveObject.InteractionState.Drag)
                {
                    // During a drag, x is mtwmd + mtwmf and y is mtwme + mtwmg.
                    ElvaRo.WPF.ChartingMVVM.PointInt dragPosition = new ElvaRo.WPF.ChartingMVVM.PointInt(legendBox.mtwmd + legendBox.mtwmf, legendBox.mtwme + legendBox.mtwmg);
                    // The box's mtxfx point is stored as fractions of the plot's right and bottom
                    // edges and tested against the margins. Example: chart width 800, right margin
                    // 50 and mtxfx.X 375 give mtwmh = 375 / 750 = 0.5. mtwmi is true at or left of
                    // the left margin, mtwmj at or right of the right plot edge, and mtwmk when Y
                    // lies between the top margin and the bottom plot edge.
                    legendBox.mtwmh = (float)legendBox.mtxfx.X / (m_chartWidth - m_view.m_iMarginRight);
                    legendBox.mtwml = (float)legendBox.mtxfx.Y / (m_chartHeight - m_view.m_iMarginBottom);
                    legendBox.mtwmi = legendBox.mtxfx.X <= m_view.m_iMarginLeft;
                    legendBox.mtwmj = m_chartWidth - m_view.m_iMarginRight <= legendBox.mtxfx.X;
                    legendBox.mtwmk = m_view.m_iMarginTop <= legendBox.mtxfx.Y && legendBox.mtxfx.Y <= m_chartHeight - m_view.m_iMarginBottom;
                    x = dragPosition.X;
                    y = dragPosition.Y;
                }
                else
                {
                    x = legendBox.mtxgf;
                    y = legendBox.mtxge;
                }
                // The chosen position is written to the offset fields and to the Offset
                // properties, inside the mtxgp bracket.
                legendBox.m_offset.m_iX = x;
                legendBox.m_offset.m_iY = y;
                legendBox.mtxgp = true;
                legendBox.Offset.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.PointIntXY.XProperty, x);
                legendBox.Offset.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.PointIntXY.YProperty, y);
                legendBox.mtxgp = false;
            }
            else
            {
                // Here the view comes from the box's mtucu as a ViewBase instead of m_view.
                // CalculatePosition reads margins from it only for graph anchors on views that are
                // not ViewXY.
                ElvaRo.WPF.ChartingMVVM.PointInt position = CalculatePosition(legendBox.m_position, legendBox.mtucu as ElvaRo.WPF.ChartingMVVM.Views.ViewBase, 0, 0, 0, legendBox.m_shadow, legendBox.mtxte.mtwvk, legendBox.mtxte.mtwvl, m_chartWidth, m_chartHeight);
                x = position.X;
                y = position.Y;
                ElvaRo.WPF.ChartingMVVM.LanneRen chart = m_view.mtucu as ElvaRo.WPF.ChartingMVVM.LanneRen;
                if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
                {
                    int titleAlign = (int)chart.m_title.m_enumAlign;
                    if ((legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopLeft || legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopCenter || legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopRight) && 0 <= titleAlign && titleAlign <= 4)
                        y += (int)chart.m_title.mtznu.Height;
                    else if ((legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomLeft || legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomCenter || legendBox.m_position == ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomRight) && 7 <= titleAlign && titleAlign <= 11)
                        y -= (int)chart.m_title.mtznu.Height;
                }
            }
        }
        // mtxgf and mtxge keep this position for the next pass, where boxes with mtwmu reuse it.
        legendBox.mtxgf = x;
        legendBox.mtxge = y;
        // muehf runs only when the measured size differs from the size recorded at the last
        // change, so an unchanged box does not trigger it on every layout.
        if (legendBox.mtxte.mtwvk != legendBox.mtxgg || legendBox.mtxte.mtwvl != legendBox.mtxgh)
        {
            m_view.muehf();
            legendBox.mtxgg = legendBox.mtxte.mtwvk;
            legendBox.mtxgh = legendBox.mtxte.mtwvl;
        }
        // The box's own axes are used when set; otherwise the first X and Y axes of the view.
        // muddw receives the pixel x and y, and the values it returns through out are stored
        // together in mtwmt.
        xAxis = legendBox.mtwmv;
        yAxis = legendBox.mtwmw;
        if (xAxis == null)
            xAxis = m_view.m_listXAxes != null ? m_view.m_listXAxes[0] : null;
        if (yAxis == null)
            yAxis = m_view.m_listYAxes != null ? m_view.m_listYAxes[0] : null;
        xAxis.muddw(x, out valueX, false);
        yAxis.muddw((float)y, out valueY);
        legendBox.mtwmt = new ElvaRo.WPF.ChartingMVVM.PointDouble2D(valueX, valueY);
        // mtxte receives the position, the Layout margin argument (not the border-based padding
        // MeasureLegendBox uses for size), the series list, the combined items list and both
        // fonts.
        legendBox.mtxte.mtwgg = x;
        legendBox.mtxte.mtwvj = y;
        legendBox.mtxte.mtwvm = margin;
        legendBox.mtxte.mtwwn = series;
        legendBox.mtxte.mtwwo = items;
        legendBox.mtxte.mtwwd = categoryFont;
        legendBox.mtxte.mtwwe = titleFont;
    }
    /// <summary>
    /// Counts the legend entries and finds the widest, then shapes the grid. Horizontal layouts get
    /// one row with a column per entry. Vertical layouts get one column with a row per entry and
    /// per category header. The spanning variants wrap when the chart width or height is exceeded.
    /// columnWidth only grows; rows is always set, and columns only in the horizontal and
    /// column-span cases. Two local functions measure Y axis titles.
    /// </summary>
    private static void CalculateRowsAndColumns(ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LegendBoxXY legendBox, ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY view, int width, int height, System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY> series, ElvaRo.WPF.ChartingMVVM.LanneRen.wjugf measureText, int scaleItemWidth, jjkol titleFont, jjkol categoryFont, int rowHeight, System.Collections.Generic.List<object> items, int persistentLayerCount, int legendBoxIndex, ref int columns, ref int rows, ref int columnWidth)
    {
        // Both maxima start at the minimum int value, so any measured entry replaces them. When
        // nothing is measured, the Math.Max calls keep the caller's columnWidth.
        float maxItemWidth = -2147483648;
        int maxCategoryWidth = int.MinValue;
        string seriesTitle = "";
        jjkol valueFont = legendBox.m_fontValueText;
        bool onlyIntensitySeries = true;
        foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY seriesItem in series)
        {
            if (!(seriesItem is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase) && seriesItem.m_bShowInLegendBox)
            {
                onlyIntensitySeries = false;
                break;
            }
        }
        int itemCount = 0;
        // Series-type categorization: each series type with at least one series shown in this box
        // contributes once. The loop stops at its first match and passes a header text, one of the
        // mtxte width fields and itemCount by ref to ViewBase.mtxnx.
        if (legendBox.m_enumCategorization == ElvaRo.WPF.ChartingMVVM.LegendBoxCategorization.SeriesType)
        {
            if (view.m_listFreeformPointLineSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries freeformSeries in view.m_listFreeformPointLineSeries)
                    if (freeformSeries.m_bShowInLegendBox && freeformSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(35355), legendBox.mtxte, ref legendBox.mtxte.mtwwp, ref itemCount);
                        break;
                    }
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries pointLineSeries in view.m_listPointLineSeries)
                if (pointLineSeries.m_bShowInLegendBox && pointLineSeries.m_iLegendBoxIndex == legendBoxIndex)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42999), legendBox.mtxte, ref legendBox.mtxte.mtwwq, ref itemCount);
                    break;
                }

            if (view.m_listSampleDataSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataSeries sampleDataSeries in view.m_listSampleDataSeries)
                    if (sampleDataSeries.m_bShowInLegendBox && sampleDataSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42516), legendBox.mtxte, ref legendBox.mtxte.mtwwr, ref itemCount);
                        break;
                    }
            if (view.m_listSampleDataBlockSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataBlockSeries sampleDataBlockSeries in view.m_listSampleDataBlockSeries)
                    if (sampleDataBlockSeries.m_bShowInLegendBox && sampleDataBlockSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42592), legendBox.mtxte, ref legendBox.mtxte.mtwws, ref itemCount);
                        break;
                    }
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.ConstantLine constantLine in view.m_listConstantLineSeries)
                if (constantLine.m_bShowInLegendBox && constantLine.m_iLegendBoxIndex == legendBoxIndex)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42610), legendBox.mtxte, ref legendBox.mtxte.mtwwt, ref itemCount);
                    break;
                }

            if (view.m_listBarSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries barSeries in view.m_listBarSeries)
                    if (barSeries.m_bShowInLegendBox && barSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42561), legendBox.mtxte, ref legendBox.mtxte.mtwwu, ref itemCount);
                        break;
                    }
            if (view.m_listBands != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.Band band in view.m_listBands)
                    if (band.m_bShowInLegendBox && band.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42566), legendBox.mtxte, ref legendBox.mtxte.mtwwv, ref itemCount);
                        break;
                    }

            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.AreaSeries areaSeries in view.m_listAreaSeries)
                if (areaSeries.m_bShowInLegendBox && areaSeries.m_iLegendBoxIndex == legendBoxIndex)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42588), legendBox.mtxte, ref legendBox.mtxte.mtwww, ref itemCount);
                    break;
                }

            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeries highLowSeries in view.m_listHighLowSeries)
                if (highLowSeries.m_bShowInLegendBox && highLowSeries.m_iLegendBoxIndex == legendBoxIndex)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42578), legendBox.mtxte, ref legendBox.mtxte.mtwwx, ref itemCount);
                    break;
                }

            if (view.m_listIntensityGridSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries gridSeries in view.m_listIntensityGridSeries)
                    if (gridSeries.m_bShowInLegendBox && gridSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42669), legendBox.mtxte, ref legendBox.mtxte.mtwwy, ref itemCount);
                        break;
                    }
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries meshSeries in view.m_listIntensityMeshSeries)
                if (meshSeries.m_bShowInLegendBox && meshSeries.m_iLegendBoxIndex == legendBoxIndex)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42685), legendBox.mtxte, ref legendBox.mtxte.mtwwz, ref itemCount);
                    break;
                }

            if (view.m_listPolygonSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries polygonSeries in view.m_listPolygonSeries)
                    if (polygonSeries.m_bShowInLegendBox && polygonSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42638), legendBox.mtxte, ref legendBox.mtxte.mtwxa, ref itemCount);
                        break;
                    }
            if (view.m_listStockStickSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries stockSeries in view.m_listStockStickSeries)
                    if (stockSeries.m_bShowInLegendBox && stockSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42631), legendBox.mtxte, ref legendBox.mtxte.mtwxb, ref itemCount);
                        break;
                    }
            if (view.m_listLineCollections != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection lineCollection in view.m_listLineCollections)
                    if (lineCollection.m_bShowInLegendBox && lineCollection.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42653), legendBox.mtxte, ref legendBox.mtxte.mtwxe, ref itemCount);
                        break;
                    }
            if (view.m_listLiteLineSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteLineSeries liteLineSeries in view.m_listLiteLineSeries)
                    if (liteLineSeries.m_bShowInLegendBox && liteLineSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42733), legendBox.mtxte, ref legendBox.mtxte.mtwxg, ref itemCount);
                        break;
                    }
            if (view.m_listLiteFreeformLineSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteFreeformLineSeries liteFreeformSeries in view.m_listLiteFreeformLineSeries)
                    if (liteFreeformSeries.m_bShowInLegendBox && liteFreeformSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42750), legendBox.mtxte, ref legendBox.mtxte.mtwxh, ref itemCount);
                        break;
                    }
            if (view.m_listDigitalLineSeries != null)
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.DigitalLineSeries digitalSeries in view.m_listDigitalLineSeries)
                    if (digitalSeries.m_bShowInLegendBox && digitalSeries.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(42712), legendBox.mtxte, ref legendBox.mtxte.mtwxi, ref itemCount);
                        break;
                    }

            // Persistent intensity layers contribute once when any of them shows text in the
            // legend. This check, like the later layer loops, does not test a legend box index.
            foreach (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase persistentLayer in view.mtxxp)
                if (persistentLayer is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    if ((persistentLayer as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer).m_bShowTextInLegendBox)
                    {
                        ElvaRo.WPF.ChartingMVVM.Views.ViewBase.mtxnx(measureText, jjkxj.mudtt(43308), legendBox.mtxte, ref legendBox.mtxte.mtwxc, ref itemCount);
                        break;
                    }
        }
        // Horizontal layouts: each series assigned to this box for which muehn returns true, with
        // its title through out, adds one to itemCount and may raise the widest entry.
        if (legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.Horizontal || legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.HorizontalRowSpan)
        {
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY seriesItem in series)
                if (seriesItem.muehn(out seriesTitle))
                    if (seriesItem.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        itemCount++;
                        ElvaRo.RenderingDefinitions.RectangleRD titleRect = measureText(seriesTitle, titleFont);
                        if (seriesItem is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
                        {
                            ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensity = seriesItem as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
                            UpdateIntensityItemWidth(legendBox, legendBox.m_legendBoxIntensityScale, onlyIntensitySeries, 4, measureText, ref maxItemWidth, intensity, intensity.m_palette, intensity.m_strUnitsText, ref titleRect);
                        }
                        else
                        {
                            // Plain entry width is 4, plus the checkbox and icon widths each
                            // followed by 4, plus the title width and 4. Example: checkbox 18,
                            // mtxfz 16 and title 60 give 4 + 22 + 20 + 64 = 110.
                            int itemWidth = 4;
                            if (legendBox.m_bShowCheckboxes)
                                itemWidth += legendBox.mtxgo + 4;
                            if (legendBox.m_bShowIcons)
                                itemWidth += legendBox.mtxfz + 4;
                            itemWidth += (int)(titleRect.Width + 4);
                            if (maxItemWidth < itemWidth)
                                maxItemWidth = itemWidth;
                        }
                    }
            // In horizontal layouts, each persistent intensity layer that shows text adds an
            // entry. Its width depends on where the scale title sits.
            foreach (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase layer in view.mtxxp)
                if (layer is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = layer as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                    if (intensityLayer.m_bShowTextInLegendBox)
                    {
                        itemCount++;
                        ElvaRo.RenderingDefinitions.RectangleRD titleRect = measureText(intensityLayer.m_titleItem.m_strTitleText, titleFont);
                        int scaleLength = 0;
                        int layerWidth = 4;
                        int widestLabelWidth = 0;
                        int minLabelWidth = 0;
                        int lastLabelWidth = 0;
                        // MeasurePaletteLabels fills the minimum, last and widest label widths. A
                        // title on top uses the widest label; a side title uses half the minimum
                        // and half the last label as overhang at the scale ends.
                        MeasurePaletteLabels(measureText, layer, intensityLayer.m_palette, valueFont, ref minLabelWidth, ref lastLabelWidth, ref widestLabelWidth);
                        scaleLength = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim1;
                        // Title on top: the entry is the larger of the title and the scale plus
                        // the widest label, plus 4. With checkboxes, the starting 4 is replaced by
                        // mtxgo + 4. Side title: the title's height stands beside the scale, so
                        // the width is that height plus the overhangs, the scale and 4, plus mtxgo
                        // when checkboxes are shown.
                        if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == ElvaRo.WPF.ChartingMVVM.SurfaceLegendBoxTitlePosition.Top)
                        {
                            if (legendBox.m_bShowCheckboxes)
                                layerWidth = legendBox.mtxgo + 4;
                            if (titleRect.Width < scaleLength + widestLabelWidth)
                                layerWidth += scaleLength + widestLabelWidth + 4;
                            else
                                layerWidth += (int)titleRect.Width + 4;
                        }
                        else
                        {
                            if (legendBox.m_bShowCheckboxes)
                                layerWidth += legendBox.mtxgo;
                            layerWidth += (int)titleRect.Height + minLabelWidth / 2 + scaleLength + lastLabelWidth / 2 + 4;
                        }
                        if (maxItemWidth < layerWidth)
                            maxItemWidth = layerWidth;
                    }
                }
            // Y axis categorization adds one entry per Y axis that has a shown series of this box,
            // measured with the category font. CountYAxisTitle stops the inner loop at the first
            // match, so each axis counts once.
            if (legendBox.m_enumCategorization == ElvaRo.WPF.ChartingMVVM.LegendBoxCategorization.YAxes && view.m_listYAxes != null && view.m_listYAxes.Count != 0 && view.m_listYAxes != null)
            {
                System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY> legendSeries = view.mtxyw(legendBoxIndex);
                int axisIndex = -1;
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis in view.m_listYAxes)
                {
                    axisIndex++;
                    foreach (var legendSeriesItem in legendSeries)
                        if (CountYAxisTitle(legendSeriesItem, axis, axisIndex))
                            break;
                }
            }
            // Column width is the widest of the entries, the category texts (including
            // mtxte.mtwwc), and the intensity item width MeasureLegendBox passed in.
            if (maxCategoryWidth < legendBox.mtxte.mtwwc)
                maxCategoryWidth = legendBox.mtxte.mtwwc;
            columnWidth = Math.Max(columnWidth, (int)maxItemWidth);
            columnWidth = Math.Max(columnWidth, maxCategoryWidth);
            columnWidth = Math.Max(columnWidth, scaleItemWidth);
            // Everything goes in one row. With HorizontalRowSpan and a row wider than the chart,
            // rows start at the ceiling of the needed width over the chart width and columns at
            // entries over rows rounded down; rows then grow until the grid holds every entry.
            // Example: width 300, column 100, 7 entries: rows = ceil(700 / 300) = 3, columns =
            // floor(7 / 3) = 2, 6 < 7 so rows becomes 4 and 8 cells suffice.
            columns = itemCount;
            rows = 1;
            if (columnWidth * itemCount > width && legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.HorizontalRowSpan)
            {
                rows = (int)(System.Math.Ceiling(columnWidth * itemCount / (double)width));
                // Capping rows at itemCount keeps the floor division at one or more columns, so
                // the loop below always ends.
                if (rows > itemCount)
                    rows = itemCount;
                columns = (int)(System.Math.Floor(itemCount / (double)rows));
                while (0 < columns)
                {
                    if (columns * rows >= itemCount)
                        break;
                    rows += 1;
                }
            }
        }
        else
        {
            // Vertical layouts sum heights instead of counting entries. Each listed entry adds a
            // row to itemsHeight, category headers add to categoryHeight, and the row count comes
            // from the total.
            int categoryHeight;
            int itemsHeight = 0;
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY seriesItem in series)
                if (seriesItem.muehn(out seriesTitle))
                    if (seriesItem.m_iLegendBoxIndex == legendBoxIndex)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD titleRect = measureText(seriesTitle, titleFont);
                        itemsHeight += rowHeight;
                        if (seriesItem is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
                        {
                            ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensity = seriesItem as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
                            UpdateIntensityItemWidth(legendBox, legendBox.m_legendBoxIntensityScale, onlyIntensitySeries, 4, measureText, ref maxItemWidth, intensity, intensity.m_palette, intensity.m_strUnitsText, ref titleRect);
                        }
                        else
                        {
                            // Vertical entry width is 4 plus the title, 4 more when categorization
                            // is on, then the checkbox and icon widths each followed by 4. Unlike
                            // the horizontal sum, there is no trailing 4 when categorization is
                            // off.
                            int itemWidth = 4;
                            itemWidth += (int)titleRect.Width;
                            if (legendBox.m_enumCategorization != ElvaRo.WPF.ChartingMVVM.LegendBoxCategorization.None)
                                itemWidth += 4;
                            if (legendBox.m_bShowCheckboxes)
                                itemWidth += legendBox.mtxgo + 4;
                            if (legendBox.m_bShowIcons)
                                itemWidth += legendBox.mtxfz + 4;
                            if (maxItemWidth < itemWidth)
                                maxItemWidth = itemWidth;
                        }
                    }
            foreach (ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingLayerBase layer in view.mtxxp)
                if (layer is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = layer as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                    if (intensityLayer.m_bShowTextInLegendBox)
                    {
                        itemsHeight += rowHeight;
                        ElvaRo.RenderingDefinitions.RectangleRD titleRect = measureText(intensityLayer.m_titleItem.m_strTitleText, titleFont);
                        int scaleWidth = 0;
                        int layerWidth = 4;
                        int maxLabelWidth = 0;
                        int minLabelWidth = 0;
                        int lastLabelWidth = 0;
                        // Here the labels are formatted straight from the layer's palette with
                        // m_strLegendBoxValuesFormat, not through FormatPaletteLabel, and without
                        // checking the label flags. The widest label covers the minimum, every
                        // step maximum except the last, and the last step's maximum measured
                        // separately.
                        string minValueText = intensityLayer.m_palette.m_dMinValue.ToString(intensityLayer.m_strLegendBoxValuesFormat);
                        ElvaRo.RenderingDefinitions.RectangleRD labelRect = measureText(minValueText, valueFont);
                        minLabelWidth = (int)labelRect.Width;
                        int stepCount = intensityLayer.m_palette.mtxed.Count;
                        for (int step = 0; step < stepCount - 1; step++)
                        {
                            labelRect = measureText(intensityLayer.m_palette.mtxed[step].m_dMaxValue.ToString(intensityLayer.m_strLegendBoxValuesFormat), valueFont);
                            if (maxLabelWidth < labelRect.Width)
                                maxLabelWidth = (int)labelRect.Width;
                        }
                        if (0 < stepCount)
                        {
                            labelRect = measureText(intensityLayer.m_palette.mtxed[stepCount - 1].m_dMaxValue.ToString(intensityLayer.m_strLegendBoxValuesFormat), valueFont);
                            lastLabelWidth = (int)labelRect.Width;
                        }
                        if (maxLabelWidth < minLabelWidth)
                            maxLabelWidth = minLabelWidth;
                        if (maxLabelWidth < lastLabelWidth)
                            maxLabelWidth = lastLabelWidth;
                        // Vertical width uses m_iScaleSizeDim2 as the scale thickness. With the
                        // title on top, the start is the larger of the checkbox and half the
                        // minimum label, plus 4. A title narrower than the scale adds the scale,
                        // the label and two gaps; one narrower than scale plus label adds those
                        // with one gap; a wider title adds its own width plus 4.
                        scaleWidth = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim2;
                        if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == ElvaRo.WPF.ChartingMVVM.SurfaceLegendBoxTitlePosition.Top)
                        {
                            if (legendBox.m_bShowCheckboxes)
                                layerWidth = System.Math.Max(legendBox.mtxgo, minLabelWidth / 2) + 4;
                            if (titleRect.Width < scaleWidth)
                                layerWidth += scaleWidth + 4 + maxLabelWidth + 4;
                            else if (titleRect.Width < scaleWidth + maxLabelWidth)
                                layerWidth += scaleWidth + maxLabelWidth + 4;
                            else
                                layerWidth += (int)titleRect.Width + 4;
                        }
                        else
                        {
                            // Side title: the title's height, raised to half the minimum label or
                            // the checkbox if larger, stands beside the scale, followed by the
                            // scale, a gap, the widest label and a gap. Example: title height 14,
                            // minimum label 40, scale 20, no checkbox: 4 + 20 + 20 + 4 + 40 + 4 =
                            // 92.
                            int titleSize = (int)titleRect.Height;
                            titleSize = System.Math.Max(titleSize, minLabelWidth / 2);
                            if (legendBox.m_bShowCheckboxes)
                                titleSize = System.Math.Max(titleSize, legendBox.mtxgo);
                            layerWidth += titleSize + scaleWidth + 4 + maxLabelWidth + 4;
                        }
                        if (maxItemWidth < layerWidth)
                            maxItemWidth = layerWidth;
                    }
                }
            {
                categoryHeight = 0;
                // Series-type headers add one row each time the runtime type changes while walking
                // all 2D series in order, counting only series shown in this box. Persistent
                // intensity layers add one more header row when persistentLayerCount is above
                // zero.
                if (legendBox.m_enumCategorization == ElvaRo.WPF.ChartingMVVM.LegendBoxCategorization.SeriesType)
                {
                    System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY> allSeries = view.GetAll2DSeries();
                    // Seeding with the type of a plain object means the first qualifying series
                    // always opens a header, since no series has exactly that runtime type.
                    System.Type previousType = (new object()).GetType();
                    foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY seriesItem in allSeries)
                        CountSeriesType(seriesItem, ref previousType);
                    if (0 < persistentLayerCount)
                        categoryHeight = categoryHeight + rowHeight;
                }
                else if (legendBox.m_enumCategorization == ElvaRo.WPF.ChartingMVVM.LegendBoxCategorization.YAxes)
                {
                    // Y axis headers add one row per axis that has a shown series from mtxyw with
                    // a matching assigned axis index. The inner loop stops at the first match, so
                    // each axis adds at most one row and one category width.
                    int yAxisCount;
                    yAxisCount = 0;
                    int axisIndex = -1;
                    if (view.m_listYAxes != null)
                    {
                        System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY> legendSeries = view.mtxyw(legendBoxIndex);
                        foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis in view.m_listYAxes)
                        {
                            axisIndex++;
                            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY legendSeriesItem in legendSeries)
                                if (CountYAxisCategory(legendSeriesItem, axis, axisIndex))
                                    break;
                        }
                    }
                    categoryHeight = categoryHeight + yAxisCount * rowHeight;

                    // Local function that updates yAxisCount and maxCategoryWidth in the enclosing
                    // method. It does not compare the series' legend box index; its candidates
                    // come from mtxyw for this box.
                    bool CountYAxisCategory(ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY categoryCandidate, ElvaRo.WPF.ChartingMVVM.Axes.AxisY categoryAxis, int categoryAxisIndex)
                    {
                        if (categoryCandidate.m_iAssignYAxisIndex == categoryAxisIndex && categoryCandidate.m_bShowInLegendBox)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD axisTitleRect = measureText(categoryAxis.m_title.m_strTitleText, categoryFont);
                            yAxisCount++;
                            if (axisTitleRect.Width > maxCategoryWidth)
                                maxCategoryWidth = (int)axisTitleRect.Width;
                            return true;
                        }
                        return false;
                    }
                }
                {
                    // The checkbox allowance is added only to the category width, and only when
                    // MeasureLegendBox found intensity items.
                    int totalHeight = itemsHeight + categoryHeight;
                    {
                        int checkboxWidth = 0;
                        if (legendBox.m_bShowCheckboxes && 0 < items.Count)
                            checkboxWidth = legendBox.mtxgo + 4;
                        if (maxCategoryWidth < legendBox.mtxte.mtwwc)
                            maxCategoryWidth = legendBox.mtxte.mtwwc;
                        columnWidth = (int)System.Math.Max(columnWidth, maxItemWidth);
                        columnWidth = System.Math.Max(columnWidth, scaleItemWidth);
                        columnWidth = System.Math.Max(columnWidth, maxCategoryWidth + checkboxWidth);
                        // Without spanning, rows is the total height in rows and columns keeps the
                        // caller's value. Example: 8 entries and 2 headers at 20 pixels give 200 /
                        // 20 = 10 rows.
                        rows = (int)(totalHeight / (double)rowHeight);
                        // VerticalColumnSpan splits a column taller than the chart. Columns start
                        // at the ceiling of total height over chart height, rows at the rows per
                        // column rounded down, and columns grow until they hold every row.
                        // Example: total 200, height 90, row 20: columns = 3, rows = (int)(200 / 3
                        // / 20) = 3, 9 < 10 so columns becomes 4 and 12 cells suffice.
                        if (totalHeight > height && legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.VerticalColumnSpan)
                        {
                            columns = (int)(System.Math.Ceiling(totalHeight / (double)height));
                            rows = (int)(totalHeight / (double)columns / rowHeight);
                            // When the rows per column round down to 0, the loop is skipped and
                            // rows stays 0.
                            while (0 < rows)
                            {
                                if (columns * rows >= totalHeight / rowHeight)
                                    break;
                                columns += 1;
                            }
                        }
                    }
                }
            }

            // Local function for series-type headers. It updates categoryHeight and the caller's
            // previous type, which changes only when a header is counted. Example: shown series of
            // types A, A, B, A give three headers; a hidden B between two A series adds nothing,
            // because the second A matches the remembered A.
            void CountSeriesType(ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY typeCandidate, ref System.Type previousSeriesType)
            {
                if (typeCandidate.GetType() != previousSeriesType && typeCandidate.m_bShowInLegendBox && typeCandidate.m_iLegendBoxIndex == legendBoxIndex)
                {
                    categoryHeight = categoryHeight + rowHeight;
                    previousSeriesType = typeCandidate.GetType();
                }
            }
        }

        // Local function for Y axis categories in horizontal layouts. When the candidate is shown
        // in this box and assigned to the axis, it counts the axis as an entry and widens
        // maxCategoryWidth to the axis title measured in the category font.
        bool CountYAxisTitle(ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY titleCandidate, ElvaRo.WPF.ChartingMVVM.Axes.AxisY titleAxis, int titleAxisIndex)
        {
            if (titleCandidate.m_iAssignYAxisIndex == titleAxisIndex && titleCandidate.m_bShowInLegendBox && titleCandidate.m_iLegendBoxIndex == legendBoxIndex)
            {
                ElvaRo.RenderingDefinitions.RectangleRD axisTitleRect = measureText(titleAxis.m_title.m_strTitleText, categoryFont);
                itemCount++;
                if (axisTitleRect.Width > maxCategoryWidth)
                    maxCategoryWidth = (int)axisTitleRect.Width;
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Measures one intensity item and folds it into the caller's running values. Title and units
    /// extents become maxima, palette label sizes are recorded, the item width goes through
    /// UpdateIntensityItemWidth, and the item height is overwritten rather than maximized. The
    /// palette's step cache is rebuilt when it does not match the step list. Callers loop over
    /// items and then pass the totals to CalculateScaleLocations.
    /// </summary>
    internal static void MeasureIntensityScale(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces scale, bool onlyIntensitySeries, ElvaRo.WPF.ChartingMVVM.LegendBoxLayout layout, int gap, jjkol titleFont, jjkol unitsFont, jjkol valueFont, int scaleBorder, object item, ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette, ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title, string unitsText, ElvaRo.WPF.ChartingMVVM.LanneRen.wjugf measureText, ref int titleWidth, ref int titleHeight, ref int unitsWidth, ref int unitsHeight, ref int maxMinLabelWidth, ref int labelHeight, ref int minLabelWidth, ref int maxLastLabelWidth, ref int minLabelHeight, ref int lastLabelWidth, ref float itemWidth, ref int itemHeight, ref int titleLineCount)
    {
        int size = 0;
        // The title line count keeps the maximum across items, so a two-line title raises it to at
        // least 2.
        string[] titleLines = title.m_strTitleText.Split('\n');
        if (titleLineCount < titleLines.Length)
            titleLineCount = titleLines.Length;
        bool scaleVisible = scale.m_bVisible;
        ElvaRo.RenderingDefinitions.RectangleRD rect;
        if (scale.m_surfaceScaleTitlePosition == ElvaRo.WPF.ChartingMVVM.SurfaceLegendBoxTitlePosition.Top)
        {
            rect = measureText(titleLines[0], titleFont);
            size = (int)rect.Height;
            if (titleHeight < size * titleLines.Length)
                titleHeight = size * titleLines.Length;
            foreach (string line in titleLines)
            {
                rect = measureText(line, titleFont);
                int lineWidth = (int)rect.Width;
                if (titleWidth < lineWidth)
                    titleWidth = lineWidth;
            }
        }
        else
        {
            rect = measureText(titleLines[0], titleFont);
            int lineHeight = (int)rect.Height;
            if (titleWidth < lineHeight * titleLines.Length)
                titleWidth = lineHeight * titleLines.Length;
            foreach (string line in titleLines)
            {
                rect = measureText(line, titleFont);
                size = (int)rect.Width;
                if (titleHeight < size)
                    titleHeight = size;
            }
        }
        // Units are measured like a title on top, but only when the scale is visible and the units
        // text is not empty.
        if (scaleVisible && !string.IsNullOrEmpty(unitsText))
        {
            string[] unitsLines = unitsText.Split('\n');
            rect = measureText(unitsLines[0], unitsFont);
            size = (int)rect.Height;
            if (unitsHeight < size * unitsLines.Length)
                unitsHeight = size * unitsLines.Length;
            foreach (string unitsLine in unitsLines)
            {
                rect = measureText(unitsLine, unitsFont);
                int lineWidth = (int)rect.Width;
                if (unitsWidth < lineWidth)
                    unitsWidth = lineWidth;
            }
        }
        // Palette labels are measured for every item type except a polar point-line series whose
        // color style is Point.
        bool usePalette = true;
        if (item is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
            usePalette = (item as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar).m_ColorStyle != ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineColorStyle.Point;
        else if (item is ElvaRo.WPF.ChartingMVVM.SeriesPolar.IntensityGridSeriesPolar)
            usePalette = true;
        else if (item is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
            usePalette = true;
        else if (item is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
            usePalette = true;
        else if (item is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
            usePalette = true;
        if ((palette != null) & usePalette)
        {
            // Step cache check: when mtxec or mtxed is missing, or its count differs from
            // m_listSteps (taken as 0 when that list is null), mtxeh rebuilds them before mtxed is
            // indexed below.
            int stepCount = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
            if (palette.mtxec == null || palette.mtxec.Count != stepCount || palette.mtxed == null || palette.mtxed.Count != stepCount)
                palette.mtxeh();
            if (scaleVisible && HasPaletteLabels(palette))
            {
                // The minimum label is formatted with step index -1. If that text is null or
                // empty, labelRect stays RectangleRD.Empty for the minimum label sizes.
                string labelText = "";
                ElvaRo.RenderingDefinitions.RectangleRD labelRect = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                labelText = FormatPaletteLabel(item, palette, -1);
                if (!string.IsNullOrEmpty(labelText))
                    labelRect = measureText(labelText, valueFont);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    minLabelWidth = (int)labelRect.Width;
                    if (maxMinLabelWidth < labelRect.Width)
                        maxMinLabelWidth = (int)labelRect.Width;
                    if (labelHeight < labelRect.Height)
                        labelHeight = (int)labelRect.Height;
                    minLabelHeight = (int)labelRect.Height;
                }
                // Only steps with their label flag on count. labelHeight keeps the tallest, and
                // the final step also sets lastLabelWidth and raises maxLastLabelWidth.
                for (int step = 0; step < palette.mtxed.Count; step++)
                    if (palette.mtxed[step].m_bShowLegendLabel)
                    {
                        labelText = FormatPaletteLabel(item, palette, step);
                        labelRect = measureText(labelText, valueFont);
                        if (labelHeight < labelRect.Height)
                            labelHeight = (int)labelRect.Height;
                        if (step == palette.mtxed.Count - 1)
                        {
                            if (maxLastLabelWidth < labelRect.Width)
                                maxLastLabelWidth = (int)labelRect.Width;
                            lastLabelWidth = (int)labelRect.Width;
                        }
                    }
            }
        }
        // The title and palette are read again from the item itself, not from the arguments, to
        // decide whether labels show. For an item type not listed, itemPalette stays null and
        // showLabels is false.
        string itemTitle = "";
        bool showLabels = true;
        ElvaRo.WPF.ChartingMVVM.ValueRangePalette itemPalette = null;
        if (item is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
        {
            ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries = (item as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase);
            itemTitle = intensitySeries.m_title.m_strTitleText;
            itemPalette = intensitySeries.m_palette;
        }
        else if (item is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
        {
            ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase surfaceSeries = (item as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase);
            itemTitle = surfaceSeries.m_title.m_strTitleText;
            itemPalette = surfaceSeries.m_palette;
        }
        else if (item is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
        {
            ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = (item as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer);
            itemTitle = intensityLayer.m_titleItem.m_strTitleText;
            itemPalette = intensityLayer.m_palette;
        }
        else if (item is ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
        {
            ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar pointLineSeries = (item as ElvaRo.WPF.ChartingMVVM.SeriesPolar.PointLineSeriesPolar);
            itemTitle = pointLineSeries.m_title.m_strTitleText;
            itemPalette = pointLineSeries.m_palette;
        }
        else if (item is ElvaRo.WPF.ChartingMVVM.SeriesPolar.IntensityGridSeriesPolar)
        {
            ElvaRo.WPF.ChartingMVVM.SeriesPolar.IntensityGridSeriesPolar gridSeries = (item as ElvaRo.WPF.ChartingMVVM.SeriesPolar.IntensityGridSeriesPolar);
            itemTitle = gridSeries.m_title.m_strTitleText;
            itemPalette = gridSeries.m_palette;
        }
        bool hasItemLabels = scaleVisible && HasPaletteLabels(itemPalette);
        showLabels = (itemPalette != null) & hasItemLabels;
        ElvaRo.RenderingDefinitions.RectangleRD titleRect = measureText(itemTitle, titleFont);
        // The shared width routine raises itemWidth only when this item is wider than the widest
        // one so far.
        UpdateIntensityItemWidth(legendBox, scale, onlyIntensitySeries, gap, measureText, ref itemWidth, item, palette, unitsText, ref titleRect);
        // Horizontal layouts with the title on top stack two gaps, the title, the scale with its
        // border, the taller of labels and units, then a gap. Example: gap 4, title 16, scale 20
        // with border 2, labels 12, units 14 give 8 + 16 + 22 + 14 + 4 = 64.
        if (legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.Horizontal || legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.HorizontalRowSpan)
        {
            if (scale.m_surfaceScaleTitlePosition == ElvaRo.WPF.ChartingMVVM.SurfaceLegendBoxTitlePosition.Top)
            {
                itemHeight = gap * 2;
                itemHeight += titleHeight;
                if (showLabels)
                {
                    itemHeight += scale.m_iScaleSizeDim2 + scaleBorder;
                    if (labelHeight < unitsHeight)
                        itemHeight += unitsHeight;
                    else
                        itemHeight += labelHeight;
                }
                else if (scale.m_iScaleSizeDim2 + scaleBorder < unitsHeight)
                    itemHeight += unitsHeight;
                else if (scaleVisible)
                    itemHeight += scale.m_iScaleSizeDim2 + scaleBorder;
                itemHeight += gap;
            }
            else
            {
                // Side title in horizontal layouts: the title stands beside the scale, so the
                // height between two gaps is the larger of the title and the scale stack. With
                // labels the stack is the scale plus the taller of labels and units; without
                // labels it is the scale plus a gap and the label height, raised to the units
                // height if that is larger.
                itemHeight = gap;
                int scaleSize = scale.m_iScaleSizeDim2 + scaleBorder;
                if (showLabels)
                {
                    if (labelHeight < unitsHeight)
                    {
                        if (titleHeight < scaleSize + unitsHeight)
                            itemHeight += scaleSize + unitsHeight;
                        else
                            itemHeight += titleHeight;
                    }
                    else if (titleHeight < scaleSize + labelHeight)
                        itemHeight += scaleSize + labelHeight;
                    else
                        itemHeight += titleHeight;
                }
                else
                {
                    int scaleAndLabels = scaleSize + gap + labelHeight;
                    if (titleHeight < scaleAndLabels)
                    {
                        if (scaleAndLabels < unitsHeight)
                            itemHeight += unitsHeight;
                        else
                            itemHeight += scaleAndLabels;
                    }
                    else if (titleHeight < unitsHeight)
                        itemHeight += unitsHeight;
                    else
                        itemHeight += titleHeight;
                }
                itemHeight += gap;
            }
        }
        else if (scale.m_surfaceScaleTitlePosition == ElvaRo.WPF.ChartingMVVM.SurfaceLegendBoxTitlePosition.Top)
        {
            // Vertical layouts with the title on top: the height covers the title (at least four
            // gaps), half the minimum label height, half the last label width and four gaps. A
            // visible scale adds its length m_iScaleSizeDim1, its border and the units height.
            itemHeight = System.Math.Max(titleHeight, gap * 4) + minLabelHeight / 2 + lastLabelWidth / 2 + gap * 4;
            if (scaleVisible)
                itemHeight += unitsHeight + scale.m_iScaleSizeDim1 + scaleBorder;
        }
        else
        {
            // Side title in vertical layouts: start from four gaps and the overhangs plus the
            // visible scale and units, then raise it to the sum that includes the title when that
            // is larger.
            itemHeight = gap + gap + minLabelHeight / 2 + lastLabelWidth / 2 + gap + gap;
            if (scaleVisible)
                itemHeight += scale.m_iScaleSizeDim1 + scaleBorder + unitsHeight;
            if (itemHeight < gap + titleHeight + gap + minLabelHeight / 2 + lastLabelWidth / 2 + gap + unitsHeight + gap)
                itemHeight = gap + titleHeight + gap + minLabelHeight / 2 + lastLabelWidth / 2 + gap + unitsHeight + gap;
        }
        // In every layout the item is at least as tall as the checkbox plus two gaps.
        if (legendBox.m_bShowCheckboxes && itemHeight < legendBox.mtxgo + gap * 2)
            itemHeight = legendBox.mtxgo + gap * 2;
    }
    /// <summary>
    /// Turns the measured extents into the title, scale and units origins inside an item, relative
    /// to the box's top-left corner. Horizontal and vertical layouts each branch on the title
    /// position, then checkbox and icon offsets are added, and finally the border width is added to
    /// all three. The paddings are fixed pixel literals, not multiplied by the layout scale.
    /// </summary>
    internal static void CalculateScaleLocations(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces scale, int titleWidth, int titleHeight, int unitsWidth, int unitsHeight, int maxMinLabelWidth, int labelHeight, int minLabelWidth, int maxLastLabelWidth, int minLabelHeight, int lastLabelWidth, float itemWidth, int itemHeight, bool hasLabels, jjkol unitsFont, int scaleBorder, ElvaRo.WPF.ChartingMVVM.LanneRen.wjugf measureText, ref ElvaRo.WPF.ChartingMVVM.PointInt titleLocation, ref ElvaRo.WPF.ChartingMVVM.PointInt scaleLocation, ref ElvaRo.WPF.ChartingMVVM.PointInt unitsLocation)
    {
        ElvaRo.WPF.ChartingMVVM.LegendBoxLayout layout = legendBox.m_layout;
        int scaleHeight = 0;
        int scaleWidth = 0;
        if (layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.Horizontal || layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.HorizontalRowSpan)
        {
            // Horizontal layouts lay the scale lengthwise: width m_iScaleSizeDim1 and height
            // m_iScaleSizeDim2. A hidden scale leaves both at 0.
            if (scale.m_bVisible)
            {
                scaleHeight = scale.m_iScaleSizeDim2;
                scaleWidth = scale.m_iScaleSizeDim1;
            }
            // These two flags record which shift has already been applied, so the checkbox and
            // icon steps do not add the same offset twice. A side title's scale position already
            // includes half the minimum label.
            bool labelOffsetApplied = false;
            bool checkboxOffsetApplied = false;
            if (scale.m_surfaceScaleTitlePosition == ElvaRo.WPF.ChartingMVVM.SurfaceLegendBoxTitlePosition.Top)
            {
                // A title on top starts at (8, 8), one pixel higher when the scale is hidden, and
                // 8 further right when muegx returns true. The scale starts at Y 12 plus the title
                // height.
                titleLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(8, 8 - (!scale.m_bVisible ? 1 : 0));
                if (legendBox.muegx())
                {
                    titleLocation.X += 8;
                }
                scaleLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(8, 12);
                scaleLocation.Y += titleHeight;
            }
            else
            {
                titleLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(4, itemHeight - 4);
                // Side title: the title sits at the bottom left of the item and the scale to its
                // right, past the title width and half the minimum label. Example: title width 16
                // and minimum label 30 give X = 4 + 16 + 4 + 15 = 39.
                scaleLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(4 + titleWidth + 4 + minLabelWidth / 2, 8);
                labelOffsetApplied = true;
            }
            if (hasLabels)
            {
                // With labels and checkboxes, the title and scale move right by the larger of the
                // checkbox and half the minimum label, plus 4. Example: checkbox 18 and minimum
                // label 30: 15 < 18, so both move 22.
                if (legendBox.m_bShowCheckboxes)
                {
                    if (minLabelWidth / 2 < legendBox.mtxgo)
                    {
                        titleLocation.X += legendBox.mtxgo + 4;
                        scaleLocation.X += legendBox.mtxgo + 4;
                        checkboxOffsetApplied = true;
                    }
                    else
                    {
                        titleLocation.X += minLabelWidth / 2 + 4;
                        scaleLocation.X += minLabelWidth / 2 + 4;
                        labelOffsetApplied = true;
                    }
                }
                // Icons move the scale by their width only when checkboxes are shown and the
                // checkbox shift was not applied. When half the minimum label is the wider, they
                // move it by that half plus 4 if not already applied. With neither icons nor
                // checkboxes, the scale still moves once by half the minimum label.
                if (legendBox.m_bShowIcons)
                {
                    if (minLabelWidth / 2 < legendBox.mtxgo)
                    {
                        if (!checkboxOffsetApplied && legendBox.m_bShowCheckboxes)
                            scaleLocation.X += legendBox.mtxfz + 4;
                    }
                    else if (!labelOffsetApplied)
                        scaleLocation.X += minLabelWidth / 2 + 4;
                }
                else if (!legendBox.m_bShowCheckboxes && !labelOffsetApplied)
                    scaleLocation.X += minLabelWidth / 2;
                // With labels, the units sit right of the scale and its border after half the last
                // label plus 4, and below the scale by 4 plus the border.
                unitsLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(scaleLocation.X + scaleWidth + scaleBorder + maxLastLabelWidth / 2 + 4, scaleLocation.Y + scaleHeight + 4 + scaleBorder);
            }
            else
            {
                // Without labels, only the checkbox offset is applied, and the units sit level
                // with the scale, 4 past its right end.
                if (legendBox.m_bShowCheckboxes && !checkboxOffsetApplied)
                {
                    titleLocation.X += legendBox.mtxgo + 4;
                    scaleLocation.X += legendBox.mtxgo + 4;
                }
                unitsLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(scaleLocation.X + scaleWidth + scaleBorder + 4, scaleLocation.Y);
            }
        }
        else
        {
            // Vertical layouts stand the scale upright: height m_iScaleSizeDim1 and width
            // m_iScaleSizeDim2.
            if (scale.m_bVisible)
            {
                scaleHeight = scale.m_iScaleSizeDim1;
                scaleWidth = scale.m_iScaleSizeDim2;
            }
            if (scale.m_surfaceScaleTitlePosition == ElvaRo.WPF.ChartingMVVM.SurfaceLegendBoxTitlePosition.Top)
            {
                // Title on top: the scale starts below the title, or below half the last label
                // when that is larger and labels exist. Both then move right by 4, by the checkbox
                // plus 4 when shown, and by 12 more when muegx returns true.
                titleLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(4, 9);
                scaleLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(4, 12);
                if (titleHeight < lastLabelWidth / 2 & hasLabels)
                    scaleLocation.Y += lastLabelWidth / 2;
                else
                    scaleLocation.Y += titleHeight;
                titleLocation.X += 4;
                scaleLocation.X += 4;
                if (legendBox.m_bShowCheckboxes)
                {
                    titleLocation.X += legendBox.mtxgo + 4;
                    scaleLocation.X += legendBox.mtxgo + 4;
                }
                if (legendBox.muegx())
                {
                    titleLocation.X += 12;
                    scaleLocation.X += 12;
                }
            }
            else
            {
                // Side title: the scale sits right of the title and the checkbox. A title taller
                // than the scale drops the scale by the difference, the scale's top is kept at
                // least half the label height down, and the title's Y is set to the scale's
                // bottom. Example: scale 100 and title 120 give scale Y = 8 + 20 = 28 and title Y
                // = 128.
                titleLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(16, 0);
                scaleLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(4, 8);
                if (legendBox.m_bShowCheckboxes)
                {
                    scaleLocation.X += legendBox.mtxgo + 8 + titleWidth;
                    titleLocation.X += legendBox.mtxgo + 4;
                }
                else
                    scaleLocation.X += titleWidth + 4;
                if (scaleHeight < titleHeight)
                    scaleLocation.Y += (titleHeight - scaleHeight);
                if (scaleLocation.Y < labelHeight / 2)
                    scaleLocation.Y = labelHeight / 2;
                titleLocation.Y = scaleLocation.Y + scaleHeight;
                if (legendBox.muegx())
                {
                    titleLocation.X += 8;
                    unitsLocation.X += 8;
                    scaleLocation.X += 8;
                }
            }
            // Units go right of the scale and below it; with labels they drop a further half of
            // the minimum label height. The scale moves 8 down only after the units position is
            // taken, so the units use the earlier reference.
            if (hasLabels)
                unitsLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(scaleLocation.X + scaleWidth + scaleBorder + 4, scaleLocation.Y + scaleHeight + scaleBorder + 4 + minLabelHeight / 2);
            else
                unitsLocation = new ElvaRo.WPF.ChartingMVVM.PointInt(scaleLocation.X + scaleBorder + 4, scaleLocation.Y + scaleHeight + 4 + scaleBorder);
            scaleLocation.Y += 8;
        }
        // Every location lies inside the border, so the border width is added to both coordinates
        // of all three.
        int borderWidth = legendBox.m_iBorderWidth;
        titleLocation.X += borderWidth;
        titleLocation.Y += borderWidth;
        scaleLocation.X += borderWidth;
        scaleLocation.Y += borderWidth;
        unitsLocation.X += borderWidth;
        unitsLocation.Y += borderWidth;
    }
    /// <summary>
    /// Returns the top-left corner for an anchor and then adds the offsets. Edge anchors sit margin
    /// away from their edges, and center anchors use integer halves. A visible shadow moves the box
    /// away from the side the shadow falls toward, keeping the shadow inside the chart. Graph
    /// anchors use the view's margins only when the view is not a ViewXY; for a ViewXY, and for any
    /// anchor without a case, the result is just the offsets.
    /// </summary>
    internal static ElvaRo.WPF.ChartingMVVM.PointInt CalculatePosition(ElvaRo.WPF.ChartingMVVM.LegendBoxPosition position, ElvaRo.WPF.ChartingMVVM.Views.ViewBase view, int offsetX, int offsetY, int margin, ElvaRo.WPF.ChartingMVVM.Shadow shadow, int boxWidth, int boxHeight, int chartWidth, int chartHeight)
    {
        bool shadowVisible = shadow.m_bVisible;
        int x = 0;
        int y = 0;
        switch (position)
        {
            // Manual is placed like TopLeft. PositionLegendBox passes zero offsets, and
            // SizeAndPositionLegendBox passes the box's stored offset.
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.Manual:
                {
                    x = margin;
                    y = margin;
                    if (shadowVisible)
                    {
                        if (shadow.m_offset.m_iX < 0)
                            x -= shadow.m_offset.m_iX;
                        if (shadow.m_offset.m_iY < 0)
                            y -= shadow.m_offset.m_iY;
                    }
                    break;
                }
            // Left-side anchors correct only negative shadow offsets: an offset X of -5 with
            // margin 0 gives x = 5.
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopLeft:
                {
                    x = margin;
                    y = margin;
                    if (shadowVisible)
                    {
                        if (shadow.m_offset.m_iX < 0)
                            x -= shadow.m_offset.m_iX;
                        if (shadow.m_offset.m_iY < 0)
                            y -= shadow.m_offset.m_iY;
                    }
                    break;
                }
            // Centers use integer halves: chart width 801 and box 120 give 400 - 60 = 340. A
            // positive shadow offset X is subtracted, a negative one ignored.
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopCenter:
                {
                    x = chartWidth / 2 - boxWidth / 2;
                    y = margin;
                    if (shadowVisible)
                    {
                        if (0 < shadow.m_offset.m_iX)
                            x -= shadow.m_offset.m_iX;
                        if (shadow.m_offset.m_iY < 0)
                            y -= shadow.m_offset.m_iY;
                    }
                    break;
                }
            // Example: chart width 800, box 120, margin 0 and shadow offset X 5 give x = 680 - 5 =
            // 675, so the shadow ends at the chart edge.
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.TopRight:
                {
                    x = chartWidth - boxWidth - margin;
                    y = margin;
                    if (shadowVisible)
                    {
                        if (0 < shadow.m_offset.m_iX)
                            x -= shadow.m_offset.m_iX;
                        if (shadow.m_offset.m_iY < 0)
                            y -= shadow.m_offset.m_iY;
                    }
                    break;
                }
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomLeft:
                {
                    x = margin;
                    y = chartHeight - boxHeight - margin;
                    if (shadowVisible)
                    {
                        if (shadow.m_offset.m_iX < 0)
                            x -= shadow.m_offset.m_iX;
                        if (0 < shadow.m_offset.m_iY)
                            y -= shadow.m_offset.m_iY;
                    }
                    break;
                }
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomCenter:
                {
                    x = chartWidth / 2 - boxWidth / 2;
                    y = chartHeight - boxHeight - margin;
                    if (shadowVisible)
                    {
                        if (0 < shadow.m_offset.m_iX)
                            x -= shadow.m_offset.m_iX;
                        if (0 < shadow.m_offset.m_iY)
                            y -= shadow.m_offset.m_iY;
                    }
                    break;
                }
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.BottomRight:
                {
                    x = chartWidth - boxWidth - margin;
                    y = chartHeight - boxHeight - margin;
                    if (shadowVisible)
                    {
                        if (0 < shadow.m_offset.m_iX)
                            x -= shadow.m_offset.m_iX;
                        if (0 < shadow.m_offset.m_iY)
                            y -= shadow.m_offset.m_iY;
                    }
                    break;
                }
            // The side-center anchors correct only the horizontal shadow offset; the vertical
            // centering ignores the shadow.
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.LeftCenter:
                {
                    x = margin;
                    y = chartHeight / 2 - boxHeight / 2;
                    if (shadowVisible && shadow.m_offset.m_iX < 0)
                        x -= shadow.m_offset.m_iX;
                    break;
                }
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.RightCenter:
                {
                    x = chartWidth - boxWidth - margin;
                    y = chartHeight / 2 - boxHeight / 2;
                    if (shadowVisible && 0 < shadow.m_offset.m_iX)
                        x -= shadow.m_offset.m_iX;
                    break;
                }
            // Graph anchors start 4 pixels inside the plot margins. With auto-sized margins the
            // box moves into the margin: above the plot for top anchors, below for bottom ones,
            // and to the outer edge for the side centers. Example: top margin 40 and box height 30
            // give y = 44 - 38 = 6.
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphTopLeft:
                if (!(view is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY))
                {
                    x = view.m_iMarginLeft + 4;
                    y = view.m_iMarginTop + 4;
                    if (view.m_bAutoSizeMargins)
                    {
                        x -= 4;
                        y -= boxHeight + 8;
                    }
                }
                break;
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphTopCenter:
                if (!(view is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY))
                {
                    // Centered on the plot area, not the chart. Example: left margin 50, right 30
                    // and chart 800 give 50 + 360 - boxWidth / 2.
                    x = view.m_iMarginLeft + ((chartWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2) - (boxWidth / 2);
                    y = view.m_iMarginTop + 4;
                    if (view.m_bAutoSizeMargins)
                        y -= boxHeight + 8;
                }
                break;
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphTopRight:
                if (!(view is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY))
                {
                    x = chartWidth - view.m_iMarginRight - boxWidth - 4;
                    y = view.m_iMarginTop + 4;
                    if (view.m_bAutoSizeMargins)
                    {
                        x += 4;
                        y -= boxHeight + 8;
                    }
                }
                break;
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphLeftMarginCenter:
                if (!(view is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY))
                {
                    x = view.m_iMarginLeft + 4;
                    y = view.m_iMarginTop + ((chartHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2) - boxHeight / 2;
                    // With auto-sized margins the left-center box goes to x = 4, near the chart's
                    // left edge.
                    if (view.m_bAutoSizeMargins)
                        x = 4;
                }
                break;
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphRightMarginCenter:
                if (!(view is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY))
                {
                    x = chartWidth - view.m_iMarginRight - boxWidth - 4;
                    y = view.m_iMarginTop + ((chartHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2) - boxHeight / 2;
                    // With auto-sized margins the right-center box moves past the plot's right
                    // edge by its own width plus 4, into the right margin.
                    if (view.m_bAutoSizeMargins)
                        x += boxWidth + 4;
                }
                break;
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphBottomLeft:
                if (!(view is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY))
                {
                    x = view.m_iMarginLeft + 4;
                    y = chartHeight - view.m_iMarginBottom - boxHeight - 4;
                    if (view.m_bAutoSizeMargins)
                    {
                        x -= 4;
                        y += boxHeight + 8;
                    }
                }
                break;
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphBottomCenter:
                if (!(view is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY))
                {
                    x = view.m_iMarginLeft + ((chartWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2) - boxWidth / 2;
                    y = chartHeight - view.m_iMarginBottom - boxHeight - 4;
                    if (view.m_bAutoSizeMargins)
                        y += boxHeight + 8;
                }
                break;
            case ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.GraphBottomRight:
                if (!(view is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY))
                {
                    x = chartWidth - view.m_iMarginRight - boxWidth - 4;
                    y = chartHeight - view.m_iMarginBottom - boxHeight - 4;
                    if (view.m_bAutoSizeMargins)
                    {
                        x += 4;
                        y += boxHeight + 8;
                    }
                }
                break;
        }
        // Offsets are added after the anchor is chosen, so they shift the box relative to its
        // anchor for every position.
        x += offsetX;
        y += offsetY;
        return new ElvaRo.WPF.ChartingMVVM.PointInt(x, y);
    }
    /// <summary>
    /// Computes the width of one intensity entry and raises maxItemWidth when it is larger. The
    /// scale length is m_iScaleSizeDim1 in horizontal layouts and m_iScaleSizeDim2 in vertical
    /// ones, and 0 when the scale is hidden. Label widths from MeasurePaletteLabels and the units
    /// width are added according to the title position. MeasureIntensityScale and
    /// CalculateRowsAndColumns both call it, so they see the same widths.
    /// </summary>
    internal static void UpdateIntensityItemWidth(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces scale, bool onlyIntensitySeries, int gap, ElvaRo.WPF.ChartingMVVM.LanneRen.wjugf measureText, ref float maxItemWidth, object item, ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette, string unitsText, ref ElvaRo.RenderingDefinitions.RectangleRD titleRect)
    {
        int itemWidth = gap;
        jjkol valueFont = legendBox.m_fontValueText;
        jjkol unitsFont = legendBox.m_fontUnitsText;
        int scaleLength = 0;
        bool horizontal = legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.Horizontal || legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.HorizontalRowSpan;
        if (scale != null && scale.m_bVisible)
            if (horizontal)
                scaleLength = scale.m_iScaleSizeDim1;
            else
                scaleLength = scale.m_iScaleSizeDim2;
        int minLabelWidth = 0;
        int lastLabelWidth = 0;
        int widestLabelWidth = 0;
        bool hasLabels = false;
        if (scale.m_bVisible)
            hasLabels = MeasurePaletteLabels(measureText, item, palette, valueFont, ref minLabelWidth, ref lastLabelWidth, ref widestLabelWidth);
        string units = unitsText;
        int unitsWidth = 0;
        if (scale != null && scale.m_bVisible && !string.IsNullOrEmpty(units))
        {
            ElvaRo.RenderingDefinitions.RectangleRD unitsRect = measureText(units, unitsFont);
            unitsWidth = (int)unitsRect.Width;
        }
        // Title on top in horizontal layouts: gap, checkbox, title height, the scale between gaps,
        // the two label overhangs with a gap, the units, then a closing gap. The vertical form
        // puts the larger of the widest label and the units beside the scale, and adds two gaps
        // when muegx returns true.
        if (scale != null && scale.m_bVisible && scale.m_surfaceScaleTitlePosition == ElvaRo.WPF.ChartingMVVM.SurfaceLegendBoxTitlePosition.Top)
        {
            if (horizontal)
            {
                if (legendBox.m_bShowCheckboxes)
                    itemWidth += legendBox.mtxgo + gap;
                itemWidth += (int)titleRect.Height;
                itemWidth += gap + scaleLength + gap;
                if (hasLabels)
                    itemWidth += minLabelWidth / 2 + lastLabelWidth / 2 + gap;
                itemWidth += unitsWidth;
            }
            else
            {
                if (legendBox.m_bShowCheckboxes)
                    itemWidth += legendBox.mtxgo + gap;
                itemWidth += (int)titleRect.Height + gap;
                itemWidth += scaleLength + gap;
                if (hasLabels)
                {
                    if (unitsWidth < widestLabelWidth)
                        itemWidth += widestLabelWidth;
                    else
                        itemWidth += unitsWidth;
                    itemWidth += gap;
                }
                if (legendBox.muegx())
                    itemWidth += gap * 2;
            }
            itemWidth += gap;
        }
        else
        {
            // Side title: horizontal entries start with the wider of the checkbox and half the
            // minimum label, followed by a gap. Vertical entries add only the checkbox and a gap.
            if (horizontal)
            {
                if (legendBox.m_bShowCheckboxes)
                {
                    if (minLabelWidth / 2 < legendBox.mtxgo)
                        itemWidth += legendBox.mtxgo + gap;
                    else
                        itemWidth += minLabelWidth / 2 + gap;
                }
                else
                    itemWidth += minLabelWidth / 2 + gap;
            }
            else if (legendBox.m_bShowCheckboxes)
                itemWidth += legendBox.mtxgo + gap;
            // A title narrower than the scale lets the scale set the width; otherwise the wider of
            // the title and the scale with its labels is used. Example, horizontal with labels:
            // gap 4, checkbox 18 against minimum label 20, scale 100, last label 24, units 20 give
            // 4 + 22 + 100 + 12 + 4 + 20 = 162, and the closing gap makes 166.
            if (titleRect.Width < scaleLength)
            {
                if (hasLabels)
                {
                    itemWidth += scaleLength;
                    if (horizontal)
                        itemWidth += lastLabelWidth / 2 + gap + unitsWidth;
                    else if (unitsWidth < widestLabelWidth)
                        itemWidth += widestLabelWidth;
                    else
                        itemWidth += unitsWidth;
                }
                else if (horizontal)
                    itemWidth += scaleLength + gap + unitsWidth;
                else if (scaleLength < unitsWidth)
                    itemWidth += unitsWidth;
                else
                    itemWidth += scaleLength;
            }
            else if (0 < scaleLength)
            {
                if (hasLabels)
                {
                    int scaleAndLabelsWidth = scaleLength + gap;
                    if (horizontal)
                        scaleAndLabelsWidth += lastLabelWidth / 2 + unitsWidth;
                    else if (unitsWidth < widestLabelWidth)
                        scaleAndLabelsWidth += widestLabelWidth;
                    else
                        scaleAndLabelsWidth += unitsWidth;
                    if (scaleAndLabelsWidth < titleRect.Width)
                        itemWidth += (int)titleRect.Width;
                    else
                        itemWidth += scaleAndLabelsWidth;
                }
                else
                    itemWidth += (int)titleRect.Width;
            }
            else
                itemWidth += (int)titleRect.Width;
            // Vertical entries leave room for an icon only when icons are shown and the box also
            // lists series that are not intensity series.
            if (!horizontal && (legendBox.m_bShowIcons && !onlyIntensitySeries))
                itemWidth += legendBox.mtxfz + gap;
            itemWidth += gap;
        }
        if (maxItemWidth < itemWidth)
            maxItemWidth = itemWidth;
    }
    /// <summary>
    /// Measures the formatted labels of a palette with labels enabled: the minimum label when
    /// shown, the last step's label when shown, and the widest of those and the other shown step
    /// labels. The ref values are only set or raised, never reset, so callers start them at 0. With
    /// no labels, a null palette or no steps they are left as passed. Returns HasPaletteLabels for
    /// the palette.
    /// </summary>
    internal static bool MeasurePaletteLabels(ElvaRo.WPF.ChartingMVVM.LanneRen.wjugf measureText, object item, ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette, jjkol font, ref int minLabelWidth, ref int lastLabelWidth, ref int widestLabelWidth)
    {
        bool hasLabels = HasPaletteLabels(palette);
        if (hasLabels && palette != null && 0 < palette.mtxed.Count)
        {
            int stepCount = palette.mtxed.Count;
            if (palette.m_bShowMinValueLegendLabel)
                minLabelWidth = (int)measureText(FormatPaletteLabel(item, palette, -1), font).Width;
            if (palette.mtxed[stepCount - 1].m_bShowLegendLabel)
                lastLabelWidth = (int)measureText(FormatPaletteLabel(item, palette, stepCount - 1), font).Width;
            if (widestLabelWidth < minLabelWidth)
                widestLabelWidth = minLabelWidth;
            if (widestLabelWidth < lastLabelWidth)
                widestLabelWidth = lastLabelWidth;
            // The loop stops before the last step because the last step's label was already
            // measured above and folded into the widest width.
            for (int step = 0; step < stepCount - 1; step++)
                if (palette.mtxed[step].m_bShowLegendLabel)
                {
                    int labelWidth = (int)measureText(FormatPaletteLabel(item, palette, step), font).Width;
                    if (widestLabelWidth < labelWidth)
                        widestLabelWidth = labelWidth;
                }
        }
        return hasLabels;
    }
    /// <summary>
    /// Returns true when the palette shows its minimum label or any step has its label flag on, and
    /// false for a null palette. The minimum flag is ORed in at the end, so it counts even for a
    /// palette with no steps.
    /// </summary>
    internal static bool HasPaletteLabels(ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette)
    {
        bool hasLabels = false;
        if (palette != null)
        {
            int stepCount = palette.mtxed.Count;
            hasLabels = palette.m_bShowMinValueLegendLabel && 0 < stepCount;
            for (int step = 0; step < stepCount; step++)
                if (palette.mtxed[step].m_bShowLegendLabel)
                {
                    hasLabels = true;
                    break;
                }
            hasLabels = hasLabels || palette.m_bShowMinValueLegendLabel;
        }
        return hasLabels;
    }
    /// <summary>
    /// Produces the label text for the palette minimum (stepIndex below 0) or a step's maximum. A
    /// non-empty result from mtxee wins. Otherwise a hidden minimum gives null, a step's custom
    /// text is returned whenever it is non-null (even empty), and the value is formatted by item
    /// type and value type. Any exception in that block yields the fixed fallback text from
    /// jjkxj.mudtt.
    /// </summary>
    internal static string FormatPaletteLabel(object item, ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette, int stepIndex)
    {
        string label = palette.mtxee(stepIndex < 0 ? palette.m_dMinValue : palette.mtxed[stepIndex].m_dMaxValue);
        if (!string.IsNullOrEmpty(label))
            return label;
        try
        {
            if (!palette.m_bShowMinValueLegendLabel && stepIndex < 0)
                return null;
            if (stepIndex >= 0)
            {
                string customText = palette.mtxed[stepIndex].m_sCustomLegendLabelText;
                if (customText != null)
                    return customText;
            }
            double value = stepIndex < 0 ? palette.m_dMinValue : palette.mtxed[stepIndex].m_dMaxValue;
            // 3D surface items are formatted through their mtywz axis using its time and number
            // formats.
            if (item is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
            {
                ElvaRo.WPF.ChartingMVVM.Axes.AxisBase axis = (item as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase).mtywz;
                bool isTime;
                label = axis.mucub(value, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, out isTime);
            }
            else
            {
                // Other items default to Number with a format from jjkxj.mudtt. Intensity series
                // and persistent intensity layers supply both the value type and the format;
                // RoundItemBase items supply only the format.
                ElvaRo.WPF.ChartingMVVM.AxisValueType valueType = ElvaRo.WPF.ChartingMVVM.AxisValueType.Number;
                string format = jjkxj.mudtt(54954);
                if (item is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase)
                {
                    ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries = item as ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase;
                    valueType = intensitySeries.m_valueType;
                    format = intensitySeries.m_strLegendBoxValuesFormat;
                }
                else if (item is ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = item as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                    valueType = intensityLayer.m_valueType;
                    format = intensityLayer.m_strLegendBoxValuesFormat;
                }
                else if (item is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase)
                    format = (item as ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase).m_strLegendBoxValuesFormat;
                switch (valueType)
                {
                    case ElvaRo.WPF.ChartingMVVM.AxisValueType.Number:
                        {
                            label = value.ToString(format);
                            break;
                        }
                    case ElvaRo.WPF.ChartingMVVM.AxisValueType.DateTime:
                    case ElvaRo.WPF.ChartingMVVM.AxisValueType.Time:
                        {
                            // Time values are read as seconds. A negative value gets the prefix
                            // text and is made positive, then becomes a DateTime that many seconds
                            // after DateTime.MinValue; -90 gives the prefix followed by 1 minute
                            // 30 seconds in the given format. A format of one character or less is
                            // not used, and DateTime.ToString() applies instead.
                            if (value < 0)
                            {
                                label = jjkxj.mudtt(54916);
                                value = -value;
                            }
                            TimeSpan timeSpan = TimeSpan.FromSeconds(value);
                            DateTime dateTime = new DateTime(timeSpan.Ticks);
                            if (1 < format.Length)
                                label += dateTime.ToString(format);
                            else
                                label += dateTime.ToString();
                            break;
                        }
                    case ElvaRo.WPF.ChartingMVVM.AxisValueType.MapCoordsDegrees:
                    case ElvaRo.WPF.ChartingMVVM.AxisValueType.MapCoordsDegNESW:
                    case ElvaRo.WPF.ChartingMVVM.AxisValueType.MapCoordsDegMinSecNESW:
                    case ElvaRo.WPF.ChartingMVVM.AxisValueType.MapCoordsDegPadMinSecNESW:
                        {
                            // Map coordinate types are formatted through AxisBase.muctz for the Y
                            // dimension. Value types not listed leave the null or empty text
                            // returned by mtxee.
                            label = ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.muctz(value, format, ElvaRo.WPF.ChartingMVVM.AxisDimension.Y, 1E-300, valueType);
                            break;
                        }
                }
            }
        }
        catch (Exception)
        {
            label = jjkxj.mudtt(54918);
        }
        return label;
    }
    /// <summary>
    /// Sizes and places a box on a LanneRen chart in one call, returning its position and size
    /// through out parameters. Sizing follows MeasureLegendBox, but uses 4 fewer pixels of height,
    /// the caller's margin and no minimum clamp. The position is recomputed when the chart's
    /// ActualHeight or ActualWidth differs from mturk/mturj; otherwise a box with mtwmu follows a
    /// drag or keeps its place. mtxny and mtxgw are reached from here.
    /// </summary>
    internal static void SizeAndPositionLegendBox(ElvaRo.WPF.ChartingMVVM.LanneRen chart, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, int columns, int columnWidth, int rows, int rowHeight, out int x, out int y, out int width, out int height, int margin)
    {
        if (legendBox.mtwlw == ElvaRo.WPF.ChartingMVVM.UserInteractiveObject.InteractionState.Drag)
            legendBox.mtyxj(ElvaRo.WPF.ChartingMVVM.LegendBoxPosition.Manual);
        else if (legendBox.m_bAllowMouseResize && legendBox.mtwlw == ElvaRo.WPF.ChartingMVVM.UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
        {
            // Unlike the measuring path, this also writes the AutoSize property back inside the
            // mtxgp bracket, before the spanning layout is changed to its plain form.
            legendBox.m_bAutoSize = false;
            legendBox.mtxgp = true;
            legendBox.SetCurrentValue(LegendBoxBase.AutoSizeProperty, false);
            legendBox.mtxgp = false;
            legendBox.mtxgr();
            if (legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.HorizontalRowSpan)
                legendBox.m_layout = ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.Horizontal;
            else if (legendBox.m_layout == ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.VerticalColumnSpan)
                legendBox.m_layout = ElvaRo.WPF.ChartingMVVM.LegendBoxLayout.Vertical;
            legendBox.mtxgp = true;
            legendBox.SetCurrentValue(LegendBoxBase.LayoutProperty, legendBox.m_layout);
            legendBox.mtxgp = false;
        }
        if (legendBox.m_bAutoSize)
        {
            // Auto-size height example: 3 rows of 20 with margin 6 give 60 + 12 - 4 = 68. The
            // width gets no such reduction.
            height = rows * rowHeight + 2 * margin - 4;
            width = columns * columnWidth + 2 * margin;
            legendBox.mtxgj = true;
            legendBox.mtxgi = true;
        }
        else
        {
            int currentHeight;
            if (!legendBox.mtxgj)
            {
                height = rows * rowHeight + 2 * margin - 4;
                currentHeight = height;
                legendBox.mtxgj = true;
            }
            else
                currentHeight = legendBox.m_iHeight;
            int currentWidth;
            if (!legendBox.mtxgi)
            {
                width = columns * columnWidth + 2 * margin;
                currentWidth = width;
                legendBox.mtxgi = true;
            }
            else
                currentWidth = legendBox.m_iWidth;
            // The scroll bar ranges are set by the same rules as in MeasureLegendBox, using the
            // full content height.
            int contentHeight = rows * rowHeight + 2 * margin;
            int contentWidth = columns * columnWidth + 2 * margin;
            int horizontalScrollBarHeight = 0;
            int verticalScrollBarWidth = 0;
            switch (legendBox.m_scrollBarVisibility)
            {
                case ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    {
                        horizontalScrollBarHeight = 0;
                        verticalScrollBarWidth = 0;
                        break;
                    }
                case ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                    {
                        horizontalScrollBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        verticalScrollBarWidth = 0;
                        break;
                    }
                case ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                    {
                        horizontalScrollBarHeight = 0;
                        verticalScrollBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    }
                case ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                    {
                        horizontalScrollBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        verticalScrollBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    }
            }
            if (contentHeight - 2 * legendBox.m_iBorderWidth > currentHeight - (2 * legendBox.m_iBorderWidth + horizontalScrollBarHeight))
            {
                legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(contentHeight - 2 * legendBox.m_iBorderWidth - 1);
                legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(currentHeight - (2 * legendBox.m_iBorderWidth + horizontalScrollBarHeight));
            }
            else
            {
                legendBox.m_verticalScrollBar.m_dValue = (double)0;
                legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
            }
            if (contentWidth - 2 * legendBox.m_iBorderWidth > currentWidth - (2 * legendBox.m_iBorderWidth + verticalScrollBarWidth))
            {
                legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(contentWidth - 2 * legendBox.m_iBorderWidth - 1);
                legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(currentWidth - (2 * legendBox.m_iBorderWidth + verticalScrollBarWidth));
            }
            else
            {
                legendBox.m_horizontalScrollBar.m_dValue = (double)0;
                legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
            }
            height = currentHeight;
            width = currentWidth;
        }
        // The final size is stored in the box fields and both properties. The same width and
        // height values are passed to CalculatePosition below.
        legendBox.m_iHeight = height;
        legendBox.m_iWidth = width;
        legendBox.mtxgp = true;
        legendBox.SetCurrentValue(LegendBoxBase.WidthProperty, width);
        legendBox.SetCurrentValue(LegendBoxBase.HeightProperty, height);
        legendBox.mtxgp = false;
        // mturk and mturj hold the chart height and width from the last recomputation. A change
        // places every box without mtwmu from its anchor and then records the new size on the
        // chart.
        if (chart.mturk != chart.ActualHeight || chart.mturj != chart.ActualWidth)
        {
            if (legendBox.mtwmu)
            {
                x = legendBox.mtxgf;
                y = legendBox.mtxge;
            }
            else
            {
                ElvaRo.WPF.ChartingMVVM.Views.ViewBase view = legendBox.mtucu as ElvaRo.WPF.ChartingMVVM.Views.ViewBase;
                // With auto-sized margins, mtxny receives the box size plus 8 in each direction
                // before the anchor is computed.
                if (view.m_bAutoSizeMargins)
                {
                    int reservedWidth = width + 8;
                    int reservedHeight = height + 8;
                    view.mtxny(reservedWidth, reservedHeight, legendBox);
                }
                // The chart size passed here is mturc and mturb, not the ActualWidth and
                // ActualHeight compared above, and the box's stored offset is added.
                ElvaRo.WPF.ChartingMVVM.PointInt position = CalculatePosition(legendBox.m_position, legendBox.mtucu as ElvaRo.WPF.ChartingMVVM.Views.ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, width, height, chart.mturc, chart.mturb);
                x = position.X;
                y = position.Y;
            }
            chart.mturk = chart.ActualHeight;
            chart.mturj = chart.ActualWidth;
        }
        else
        {
            if (legendBox.mtwmu)
            {
                ElvaRo.WPF.ChartingMVVM.PointInt dragPosition;
                if (legendBox.mtwlw == ElvaRo.WPF.ChartingMVVM.UserInteractiveObject.InteractionState.Drag)
                {
                    // During a drag the position is the sum of the same field pairs as in
                    // PositionLegendBox, and the chart's mtuqz counter goes up by one per call.
                    dragPosition = new ElvaRo.WPF.ChartingMVVM.PointInt(legendBox.mtwmd + legendBox.mtwmf, legendBox.mtwme + legendBox.mtwmg);
                    if (legendBox.mtwlw == ElvaRo.WPF.ChartingMVVM.UserInteractiveObject.InteractionState.Drag)
                        chart.mtuqz++;
                    x = dragPosition.X;
                    y = dragPosition.Y;
                }
                else
                {
                    x = legendBox.mtxgf;
                    y = legendBox.mtxge;
                }
                // The position is stored in the offset fields and the Offset properties.
                // CalculatePosition adds this offset when the box is placed from its anchor.
                legendBox.m_offset.X = x;
                legendBox.m_offset.Y = y;
                legendBox.mtxgp = true;
                legendBox.Offset.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.PointIntXY.XProperty, x);
                legendBox.Offset.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.PointIntXY.YProperty, y);
                legendBox.mtxgp = false;
            }
            else
            {
                ElvaRo.WPF.ChartingMVVM.Views.ViewBase view = legendBox.mtucu as ElvaRo.WPF.ChartingMVVM.Views.ViewBase;
                if (view.m_bAutoSizeMargins)
                {
                    int reservedWidth = width + 8;
                    int reservedHeight = height + 8;
                    view.mtxny(reservedWidth, reservedHeight, legendBox);
                }
                ElvaRo.WPF.ChartingMVVM.PointInt position = CalculatePosition(legendBox.m_position, legendBox.mtucu as ElvaRo.WPF.ChartingMVVM.Views.ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, width, height, chart.mturc, chart.mturb);
                x = position.X;
                y = position.Y;
            }
        }
        // mtxgf and mtxge keep the position for the next call. mtxgw runs only when the size
        // differs from the last recorded one, and the new size is then recorded.
        legendBox.mtxgf = x;
        legendBox.mtxge = y;
        if (width != legendBox.mtxgg || height != legendBox.mtxgh)
        {
            legendBox.mtxgw();
            legendBox.mtxgg = width;
            legendBox.mtxgh = height;
        }
    }
}
