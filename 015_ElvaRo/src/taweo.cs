/// <summary>
/// Sizes and places every legend box of an XY chart view and works out how much room auto-spaced
/// boxes take along the chart edges and graph margins. rbllo is the entry point: it stores the
/// view, measures each box in turn (MeasureLegendBox, which uses MeasureItems, rbllu, rbllv and
/// rbllx), totals edge space with rbllp, positions each box (PositionLegendBox, using rbllw), then
/// runs rbllp again. Measuring writes sizes into each box's layout object, and positioning and
/// rbllp read those sizes back, so measuring must come first. The view reference, the last seen
/// chart size and the margin fields are shared state across calls, and rbgkz releases the view. The
/// static helpers also let other code measure a palette scale, format its labels (rblma) or size
/// and place a chart-level box (rblmb).
/// </summary>
internal class taweo
{
    /// <summary>
    /// Set by rbllo and cleared by rbgkz; every instance method reads it, so rbllp throws a
    /// NullReferenceException if it runs before rbllo or after rbgkz.
    /// </summary>
    private ElvaRo.WPF.Charting.Views.ViewXY.ViewXY view;

    internal const string rblkn = "Freeform lines";

    internal const string rblko = "Point lines";

    internal const string rblkp = "Sample data";

    internal const string rblkq = "Sample data block";

    internal const string rblkr = "Constant lines";

    internal const string rblks = "Bars";

    internal const string rblkt = "Bands";

    internal const string rblku = "Areas";

    internal const string rblkv = "High/Low's";

    internal const string rblkw = "Intensity grids";

    internal const string rblkx = "Intensity meshes";

    internal const string rblky = "Polygons";

    internal const string rblkz = "Persistence layers";

    internal const string rblla = "Stock";

    internal const string rbllb = "Line Collection";

    internal const string rbllc = "ImageLayer";

    internal const string rblld = "Lite line series";

    internal const string rblle = "Lite freeform line series";

    internal const string rbllf = "Digital line series";

    internal const int rbllg = 4;

    /// <summary>
    /// Integer copies of the size passed to the last measure or position call, truncated by the
    /// cast; MeasureItems uses them as the room available before a span layout wraps.
    /// </summary>
    private int chartWidth;

    private int chartHeight;

    /// <summary>
    /// Starts at the lowest double so the first PositionLegendBox call always sees a changed size.
    /// Both fields are updated inside that branch, so in one pass only the first visible box that
    /// sees a new size takes the resize path; later boxes use the other branches.
    /// </summary>
    private double lastHeight = -1.7976931348623157E+308;

    private double lastWidth = -1.7976931348623157E+308;

    /// <summary>
    /// Tallest outer height (layout height plus both borders) among boxes at TopLeft, TopCenter or
    /// TopRight, kept by rbllp while auto spacing is on.
    /// </summary>
    internal float rbllh;

    /// <summary>
    /// Widest layout width, without borders, among RightCenter boxes, plus GraphRightMarginCenter
    /// boxes when rbllp allocated graph-margin slots.
    /// </summary>
    internal float m_llMaxRightLegendBoxWidth;

    /// <summary>
    /// Tallest outer height among boxes at BottomLeft, BottomCenter or BottomRight, kept by rbllp.
    /// </summary>
    internal float rbllj;

    /// <summary>
    /// Widest layout width among LeftCenter boxes, plus GraphLeftMarginCenter boxes when
    /// graph-margin slots exist.
    /// </summary>
    internal float m_llMaxLeftLegendBoxWidth;

    /// <summary>
    /// Per-slot tallest outer height of GraphTop boxes. rbllp sizes it to one slot for Layered, one
    /// per segment for Segmented and one per Y axis for Stacked, and sets it to null when the view
    /// has no axis layout.
    /// </summary>
    internal float[] rblll;

    /// <summary>
    /// Same per-slot maxima as rblll, for GraphBottomLeft, GraphBottomCenter and GraphBottomRight
    /// boxes.
    /// </summary>
    internal float[] rbllm;

    internal float rblln;

    /// <summary>
    /// Bundles the values MeasureItems shares with CountYAxisItem and CountYAxisCategory. It is a
    /// struct, so it is passed by ref; a copy would lose the ItemCount and MaxCategoryWidth updates
    /// those helpers make.
    /// </summary>
    private struct MeasureState
    {
        public int LegendBoxIndex;

        public global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler MeasureText;

        public global::ElvaRo.RenderingDefinitions.SharedFont CategoryFont;

        public int ItemCount;

        public int MaxCategoryWidth;

        public int ItemHeight;
    }

    /// <summary>
    /// Running total of category header heights in vertical layouts, passed by ref to
    /// CountSeriesType so each call adds to the same total.
    /// </summary>
    private struct SeriesTypeHeight
    {
        public int Height;
    }

    /// <summary>
    /// Number of Y axes that get a category header, passed by ref so CountYAxisCategory can raise
    /// it.
    /// </summary>
    private struct AxisCategoryCount
    {
        public int Count;
    }

    /// <summary>
    /// No view is attached until rbllo runs.
    /// </summary>
    public taweo()
    {
    }

    /// <summary>
    /// Measures all boxes first, then positions them, with rbllp between and after. scale
    /// multiplies the checkbox base size and, inside MeasureLegendBox, the item spacing. width and
    /// height are truncated to ints, and padding is used only as a floor for item height and as the
    /// padding stored in the layout.
    /// </summary>
    public void rbllo(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewXY, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, double width, double height, int padding, float scale)
    {
        view = viewXY;
        // With no boxes it returns before measuring, so rbllp does not run and the margin fields
        // keep whatever the previous call left.
        if (view.m_listLegendBoxes == null || view.m_listLegendBoxes.Count < 1)
        {
            return;
        }
        for (int i = 0; i < view.m_listLegendBoxes.Count; i++)
        {
            // A null entry gets no parent and no checkbox size, but MeasureLegendBox is still
            // called for it and returns false.
            if (((object)view.m_listLegendBoxes[i]) != null)
            {
                view.m_listLegendBoxes[i].SetNewParent(view);
            }
            if (((object)view.m_listLegendBoxes[i]) != null)
                view.m_listLegendBoxes[i].m_iCheckBoxSize = (int)(view.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSizeBase * scale);
            MeasureLegendBox(i, measureText, width, height, padding, scale);
        }
        // rbllp reads m_layoutInfo.Width and Height, which MeasureLegendBox has just written for
        // each visible box.
        rbllp();
        // PositionLegendBox anchors each box by the layout width and height from measuring, so it
        // must follow the measure loop.
        for (int j = 0; j < view.m_listLegendBoxes.Count; j++)
        {
            PositionLegendBox(j, measureText, width, height, padding);
        }
        rbllp();
    }

    /// <summary>
    /// Releases the view. rbllp and rbllo's positioning need a view, so rbllo has to run again
    /// before they are used.
    /// </summary>
    public void rbgkz()
    {
        view = null;
    }

    /// <summary>
    /// Recomputes the space auto-spaced boxes need on each side. When auto spacing is off it
    /// returns at once, leaving all margin fields as they were. Otherwise it zeroes the four edge
    /// values, allocates the graph-margin slot arrays for the current Y-axis layout, and takes the
    /// maximum box size for each position.
    /// </summary>
    public void rbllp()
    {
        if (!view.m_bAutoSpaceLegendBoxes)
        {
            return;
        }
        rbllh = 0f;
        m_llMaxRightLegendBoxWidth = 0f;
        rbllj = 0f;
        m_llMaxLeftLegendBoxWidth = 0f;
        bool hasGraphMargins = false;
        // Layered is only a default. When m_axisLayout is null the slot arrays become null and
        // hasGraphMargins stays false, so graph-margin boxes add nothing.
        ElvaRo.WPF.Charting.YAxesLayout yAxesLayout = ElvaRo.WPF.Charting.YAxesLayout.Layered;
        if (((object)view.m_axisLayout) != null)
        {
            yAxesLayout = view.m_axisLayout.m_YAxesLayout;
            // Segmented needs a non-empty segment list. If no branch matches, hasGraphMargins
            // stays false and the slot arrays keep their earlier contents.
            if (yAxesLayout == ElvaRo.WPF.Charting.YAxesLayout.Segmented && view.m_axisLayout.m_listYAxisSegments != null && 0 < view.m_axisLayout.m_listYAxisSegments.Count)
            {
                rblll = new float[view.m_axisLayout.m_listYAxisSegments.Count];
                rbllm = new float[view.m_axisLayout.m_listYAxisSegments.Count];
                hasGraphMargins = true;
            }
            else if (yAxesLayout == ElvaRo.WPF.Charting.YAxesLayout.Layered)
            {
                // Layered layout has a single slot, so all GraphTop and GraphBottom boxes share
                // slot 0.
                rblll = new float[1];
                rbllm = new float[1];
                hasGraphMargins = true;
            }
            else if (yAxesLayout == ElvaRo.WPF.Charting.YAxesLayout.Stacked && view.m_listYAxes != null && 0 < view.m_listYAxes.Count)
            {
                // Stacked layout gets one slot per Y axis, matching the bounds GetSegmentIndex
                // checks against m_listYAxes.
                rblll = new float[view.m_listYAxes.Count];
                rbllm = new float[view.m_listYAxes.Count];
                hasGraphMargins = true;
            }
        }
        else
        {
            rblll = null;
            rbllm = null;
        }
        // A null box list returns after the reset, so the edge values end at 0 and any newly
        // allocated slot arrays stay zeroed.
        if (view.m_listLegendBoxes == null)
        {
            return;
        }
        foreach (ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBox in view.m_listLegendBoxes)
        {
            if (((object)legendBox) == null)
            {
                continue;
            }
            // Height counts the border on both sides, for example a layout height of 40 with a
            // border of 2 gives 44. The width cases below compare the layout width without
            // borders.
            int boxHeight = legendBox.m_layoutInfo.Height + legendBox.m_iBorderWidth * 2;
            _ = legendBox.m_layoutInfo.Width;
            _ = legendBox.m_iBorderWidth;
            switch (legendBox.m_position)
            {
            case ElvaRo.WPF.Charting.LegendBoxPosition.TopLeft:
            case ElvaRo.WPF.Charting.LegendBoxPosition.TopCenter:
            case ElvaRo.WPF.Charting.LegendBoxPosition.TopRight:
                if (rbllh < boxHeight)
                {
                    rbllh = boxHeight;
                }
                continue;
            case ElvaRo.WPF.Charting.LegendBoxPosition.BottomLeft:
            case ElvaRo.WPF.Charting.LegendBoxPosition.BottomCenter:
            case ElvaRo.WPF.Charting.LegendBoxPosition.BottomRight:
                if (rbllj < boxHeight)
                {
                    rbllj = boxHeight;
                }
                continue;
            // LeftCenter and RightCenter count whatever the axis layout, while the
            // GraphLeftMarginCenter and GraphRightMarginCenter cases below count only when slot
            // arrays were allocated in this call.
            case ElvaRo.WPF.Charting.LegendBoxPosition.LeftCenter:
                if (m_llMaxLeftLegendBoxWidth < legendBox.m_layoutInfo.Width)
                {
                    m_llMaxLeftLegendBoxWidth = legendBox.m_layoutInfo.Width;
                }
                continue;
            case ElvaRo.WPF.Charting.LegendBoxPosition.GraphLeftMarginCenter:
                if (hasGraphMargins && m_llMaxLeftLegendBoxWidth < legendBox.m_layoutInfo.Width)
                {
                    m_llMaxLeftLegendBoxWidth = legendBox.m_layoutInfo.Width;
                }
                continue;
            case ElvaRo.WPF.Charting.LegendBoxPosition.RightCenter:
                if (m_llMaxRightLegendBoxWidth < legendBox.m_layoutInfo.Width)
                {
                    m_llMaxRightLegendBoxWidth = legendBox.m_layoutInfo.Width;
                }
                continue;
            case ElvaRo.WPF.Charting.LegendBoxPosition.GraphRightMarginCenter:
                if (hasGraphMargins && m_llMaxRightLegendBoxWidth < legendBox.m_layoutInfo.Width)
                {
                    m_llMaxRightLegendBoxWidth = legendBox.m_layoutInfo.Width;
                }
                continue;
            case ElvaRo.WPF.Charting.LegendBoxPosition.GraphTopLeft:
            case ElvaRo.WPF.Charting.LegendBoxPosition.GraphTopCenter:
            case ElvaRo.WPF.Charting.LegendBoxPosition.GraphTopRight:
                // Slot choice comes from GetSegmentIndex. With Stacked layout and three Y axes, a
                // box with segment index 2 and outer height 30 raises rblll[2] to 30, while index
                // 5 is out of range and raises slot 0.
                if (hasGraphMargins)
                {
                    int segmentIndex = GetSegmentIndex(yAxesLayout, legendBox);
                    if (rblll[segmentIndex] < boxHeight)
                    {
                        rblll[segmentIndex] = boxHeight;
                    }
                }
                continue;
            case ElvaRo.WPF.Charting.LegendBoxPosition.GraphBottomLeft:
            case ElvaRo.WPF.Charting.LegendBoxPosition.GraphBottomCenter:
            case ElvaRo.WPF.Charting.LegendBoxPosition.GraphBottomRight:
                if (hasGraphMargins)
                {
                    int segmentIndex = GetSegmentIndex(yAxesLayout, legendBox);
                    if (rbllm[segmentIndex] < boxHeight)
                    {
                        rbllm[segmentIndex] = boxHeight;
                    }
                }
                continue;
            // Manual and any other position reserve no edge space.
            default:
                continue;
            }
        }
    }

    /// <summary>
    /// Maps a box to a graph-margin slot. In Stacked and Segmented layout an index outside the
    /// Y-axis or segment list falls back to 0.
    /// </summary>
    private int GetSegmentIndex(ElvaRo.WPF.Charting.YAxesLayout layout, ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBox)
    {
        if (layout == ElvaRo.WPF.Charting.YAxesLayout.Layered)
        {
            return 0;
        }
        if (layout == ElvaRo.WPF.Charting.YAxesLayout.Stacked)
        {
            if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < view.m_listYAxes.Count)
            {
                return legendBox.m_iSegmentIndex;
            }
        }
        else if (layout == ElvaRo.WPF.Charting.YAxesLayout.Segmented)
        {
            if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < view.m_axisLayout.m_listYAxisSegments.Count)
            {
                return legendBox.m_iSegmentIndex;
            }
        }
        // Layouts other than Layered, Stacked and Segmented also map to slot 0.
        return 0;
    }

    /// <summary>
    /// Builds a fresh layout for one box and fills in its size, grid and scale offsets. It returns
    /// false for a null or hidden box. A hidden box still gets a new layout object, but none of the
    /// size values below are written into it. Item height comes from fonts, checkboxes and scale
    /// items. MeasureItems gives the grid, and the box size is either the grid size (auto size) or
    /// the stored size with scroll bars set for overflow.
    /// </summary>
    private bool MeasureLegendBox(int index, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, double width, double height, int padding, float scale)
    {
        chartWidth = (int)width;
        chartHeight = (int)height;
        ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBoxXY = view.m_listLegendBoxes[index];
        if (((object)legendBoxXY) == null)
        {
            return false;
        }
        global::ElvaRo.RenderingDefinitions.SharedFont itemFont = legendBoxXY.m_fontSeriesTitle;
        int textHeight = global::LegendBoxLayout.MeasureTextHeight(itemFont, measureText);
        // A new layout object is created on every pass; MeasureItems and the code below then write
        // flags, sizes and offsets into it.
        legendBoxXY.m_layoutInfo = new global::LegendBoxXYLayout(legendBoxXY, measureText, scale, textHeight);
        if (!legendBoxXY.m_bVisible)
        {
            return false;
        }
        int titleHeight = 0;
        int unitsHeight = 0;
        int labelHeight = 0;
        float maxItemWidth = 0f;
        int scaleItemHeight = 0;
        int titleLineCount = 0;
        ElvaRo.WPF.Charting.PointInt titleLocation = default(ElvaRo.WPF.Charting.PointInt);
        ElvaRo.WPF.Charting.PointInt scaleLocation = default(ElvaRo.WPF.Charting.PointInt);
        ElvaRo.WPF.Charting.PointInt unitsLocation = default(ElvaRo.WPF.Charting.PointInt);
        global::ElvaRo.RenderingDefinitions.SharedFont categoryFont = legendBoxXY.m_fontCategory;
        global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = legendBoxXY.m_fontUnitsText;
        global::ElvaRo.RenderingDefinitions.SharedFont valueFont = legendBoxXY.m_fontValueText;
        // Spacing follows the DPI scale and is truncated: 4 at scale 1.0, 5 at 1.25, 6 at 1.5.
        int spacing = (int)(4f * scale);
        // Default row height is text height plus spacing, for example 16 + 4 = 20.
        int itemHeight = textHeight + spacing;
        // Any non-zero categorization replaces that with the taller of the item and category fonts
        // and drops the spacing: item 16 and category 18 give 18.
        if (legendBoxXY.m_enumCategorization != 0)
        {
            itemHeight = System.Math.Max(textHeight, global::LegendBoxLayout.MeasureTextHeight(categoryFont, measureText));
        }
        // Checkboxes or icons need at least checkbox size plus spacing: checkbox 18 with spacing 4
        // gives 22, which beats 20.
        if (legendBoxXY.m_bShowCheckboxes || legendBoxXY.m_bShowIcons)
        {
            itemHeight = System.Math.Max(itemHeight, legendBoxXY.m_iCheckBoxSize + spacing);
        }
        // Creates an empty layer list on the view itself, so the AddRange and foreach calls below
        // always have a list to read.
        if (((object)view.m_listPersistentRenderingLayers) == null)
        {
            view.m_listPersistentRenderingLayers = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase>();
        }
        // Scale items are the intensity series for this box, followed by every persistent
        // rendering layer of the view; the layers are not filtered by box index.
        System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase> intensitySeries = new System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase>(view.GetAllIntensitySeries_forLegendBox(index));
        System.Collections.Generic.List<object> scaleItems = new System.Collections.Generic.List<object>(intensitySeries.Count + view.m_listPersistentRenderingLayers.Count);
        scaleItems.AddRange(intensitySeries);
        scaleItems.AddRange(view.m_listPersistentRenderingLayers.ToArray());
        int layerCount = 0;
        // A scale is measured only when the box has a scale object that is visible and there is at
        // least one scale item.
        bool showScale = ((object)legendBoxXY.m_legendBoxIntensityScale) != null && legendBoxXY.m_legendBoxIntensityScale.m_bVisible && 0 < scaleItems.Count;
        // Stays true when no series shown in the legend is of a non-intensity type, including an
        // empty list; rbllx adds icon width only when it is false.
        bool onlyIntensitySeries = true;
        System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesList = view.GetSeriesInLegendBox(index);
        foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in seriesList)
        {
            if (!(series is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase) && series.m_bShowInLegendBox)
            {
                onlyIntensitySeries = false;
                break;
            }
        }
        // The ref accumulators below are shared by all scale items, so titles, units and labels
        // end as maxima over every item.
        if (0 < scaleItems.Count)
        {
            int titleWidth = 0;
            int unitsWidth = 0;
            int minLabelWidth = 0;
            int firstLabelWidth = 0;
            int lastLabelMaxWidth = 0;
            int firstLabelHeight = 0;
            int lastLabelWidth = 0;
            // Scale border counted on both sides, for example a border width of 2 gives 4.
            int scaleBorder = legendBoxXY.m_legendBoxIntensityScale.m_iScaleBorderWidth * 2;
            bool hasLabels = false;
            foreach (object scaleItem in scaleItems)
            {
                ElvaRo.WPF.Charting.ValueRangePalette palette = null;
                ElvaRo.WPF.Charting.Titles.BorderedFilledTitle title = null;
                string strUnitsText;
                if (scaleItem is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase)
                {
                    ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeriesBase = scaleItem as ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase;
                    // Intensity series hidden from the legend add nothing.
                    if (!intensitySeriesBase.m_bShowInLegendBox)
                    {
                        continue;
                    }
                    palette = intensitySeriesBase.m_palette;
                    title = intensitySeriesBase.m_title;
                    strUnitsText = intensitySeriesBase.m_strUnitsText;
                }
                else
                {
                    // Layers that are not intensity layers are skipped. Intensity layers are
                    // counted in layerCount before the text check, so layers with hidden text
                    // still count toward the category header added in MeasureItems.
                    if (!(scaleItem is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer))
                    {
                        continue;
                    }
                    layerCount++;
                    ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = scaleItem as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                    if (!intensityLayer.m_bShowTextInLegendBox)
                    {
                        continue;
                    }
                    palette = intensityLayer.m_palette;
                    title = intensityLayer.m_titleItem.m_titleInternal;
                    strUnitsText = intensityLayer.m_strUnitsText;
                }
                // With a scale, rbllu measures this item into the shared accumulators, and
                // hasLabels becomes true once any palette shows a label.
                if (showScale)
                {
                    rbllu(legendBoxXY, legendBoxXY.m_legendBoxIntensityScale, onlyIntensitySeries, legendBoxXY.m_layout, 4, itemFont, unitsFont, valueFont, scaleBorder, scaleItem, palette, title, strUnitsText, measureText, ref titleWidth, ref titleHeight, ref unitsWidth, ref unitsHeight, ref minLabelWidth, ref labelHeight, ref firstLabelWidth, ref lastLabelMaxWidth, ref firstLabelHeight, ref lastLabelWidth, ref maxItemWidth, ref scaleItemHeight, ref titleLineCount);
                    hasLabels |= rbllz(palette);
                }
                else
                {
                    // Without a scale only the title's line count is tracked, for example "A\nB"
                    // gives 2.
                    string[] titleLines = title.m_strTitleText.Split('\n');
                    if (titleLineCount < titleLines.Length)
                    {
                        titleLineCount = titleLines.Length;
                    }
                }
            }
            // rbllv turns the accumulated sizes into offsets for the title, scale and units inside
            // the box.
            if (showScale)
            {
                rbllv(legendBoxXY, legendBoxXY.m_legendBoxIntensityScale, titleWidth, titleHeight, unitsWidth, unitsHeight, minLabelWidth, labelHeight, firstLabelWidth, lastLabelMaxWidth, firstLabelHeight, lastLabelWidth, (int)maxItemWidth, scaleItemHeight, hasLabels, unitsFont, scaleBorder, measureText, ref titleLocation, ref scaleLocation, ref unitsLocation);
            }
            else if (legendBoxXY.m_bShowCheckboxes)
            {
                // Without a scale the title sits past the checkbox plus 8 and is centred in the
                // row: item height 22 and text height 16 give 11 - 8 = 3.
                titleLocation.X = legendBoxXY.m_iCheckBoxSize + 8;
                titleLocation.Y = itemHeight / 2 - textHeight / 2;
            }
        }
        // Floor of 5 plus twice the padding (padding 2 gives 9), then raised to the tallest scale
        // item so every row fits one.
        itemHeight = System.Math.Max(itemHeight, 5 + padding * 2);
        itemHeight = System.Math.Max(itemHeight, scaleItemHeight);
        int columnCount = 1;
        int rowCount = 1;
        int columnWidth = 1;
        // columnCount, rowCount and columnWidth start at 1 and are overwritten by MeasureItems.
        MeasureItems(legendBoxXY, view, chartWidth, chartHeight, seriesList, measureText, (int)maxItemWidth, itemFont, categoryFont, itemHeight, scaleItems, layerCount, index, ref columnCount, ref rowCount, ref columnWidth);
        // From here padding is the border width plus 5, for example 6 with a border of 1; the
        // caller's padding was used only for the item height floor above.
        padding = legendBoxXY.m_iBorderWidth + 5;
        int boxHeight;
        int boxWidth;
        // Dragging switches the box to Manual position.
        if (legendBoxXY.m_interactionState == ElvaRo.WPF.Charting.UserInteractiveObject.InteractionState.Drag)
        {
            legendBoxXY.SetPositionValue(ElvaRo.WPF.Charting.LegendBoxPosition.Manual);
        }
        else if (legendBoxXY.m_bAllowMouseResize && legendBoxXY.m_interactionState == ElvaRo.WPF.Charting.UserInteractiveObject.InteractionState.Resize && legendBoxXY.m_bAutoSize)
        {
            // The first mouse resize of an auto-sized box turns auto size off and creates scroll
            // bars, and span layouts fall back to their plain forms. Later passes then keep the
            // user's size and scroll the content instead of wrapping it.
            legendBoxXY.m_bAutoSize = false;
            legendBoxXY.CreateScrollBars();
            if (legendBoxXY.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.HorizontalRowSpan)
            {
                legendBoxXY.m_layout = ElvaRo.WPF.Charting.LegendBoxLayout.Horizontal;
            }
            else if (legendBoxXY.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.VerticalColumnSpan)
            {
                legendBoxXY.m_layout = ElvaRo.WPF.Charting.LegendBoxLayout.Vertical;
            }
        }
        // Auto size fits the grid exactly: 3 rows of 22 with padding 6 give 78 high, and 2 columns
        // of 100 give 212 wide. Both flags are set so a later switch to manual sizing starts from
        // these values.
        if (legendBoxXY.m_bAutoSize)
        {
            boxHeight = rowCount * itemHeight + 2 * padding;
            boxWidth = columnCount * columnWidth + 2 * padding;
            legendBoxXY.m_bHeightSet = true;
            legendBoxXY.m_bWidthSet = true;
        }
        else
        {
            int currentHeight;
            // The first manual pass without a stored size takes the grid size and marks it set;
            // later passes use the stored m_iHeight and m_iWidth.
            if (!legendBoxXY.m_bHeightSet)
            {
                currentHeight = (boxHeight = rowCount * itemHeight + 2 * padding);
                legendBoxXY.m_bHeightSet = true;
            }
            else
            {
                currentHeight = legendBoxXY.m_iHeight;
            }
            int currentWidth;
            if (!legendBoxXY.m_bWidthSet)
            {
                currentWidth = (boxWidth = columnCount * columnWidth + 2 * padding);
                legendBoxXY.m_bWidthSet = true;
            }
            else
            {
                currentWidth = legendBoxXY.m_iWidth;
            }
            // Full grid size, compared with the visible area below to decide whether scrolling is
            // needed.
            int contentHeight = rowCount * itemHeight + 2 * padding;
            int contentWidth = columnCount * columnWidth + 2 * padding;
            int horizontalBarHeight;
            int verticalBarWidth;
            // Bar thickness plus both of its borders, counted only for bars that are shown: height
            // 14 with border 1 gives 16.
            switch (legendBoxXY.m_scrollBarVisibility)
            {
            case ElvaRo.WPF.Charting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                horizontalBarHeight = (int)(legendBoxXY.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBoxXY.m_horizontalScrollBar.m_border.m_dWidth);
                verticalBarWidth = (int)(legendBoxXY.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBoxXY.m_verticalScrollBar.m_border.m_dWidth);
                break;
            case ElvaRo.WPF.Charting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                horizontalBarHeight = (int)(legendBoxXY.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBoxXY.m_horizontalScrollBar.m_border.m_dWidth);
                verticalBarWidth = 0;
                break;
            case ElvaRo.WPF.Charting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                horizontalBarHeight = 0;
                verticalBarWidth = (int)(legendBoxXY.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBoxXY.m_verticalScrollBar.m_border.m_dWidth);
                break;
            case ElvaRo.WPF.Charting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.None:
            default:
                horizontalBarHeight = 0;
                verticalBarWidth = 0;
                break;
            }
            // Vertical overflow compares content minus borders with the box minus borders and the
            // horizontal bar. Content 200 with border 2 gives 196; a box of 150 with a 16 bar
            // gives 130. That overflows, so maximum becomes 195 and large change 130. Without
            // overflow the value resets to 0 and large change passes the maximum, so the whole
            // range fits.
            if (contentHeight - 2 * legendBoxXY.m_iBorderWidth > currentHeight - (2 * legendBoxXY.m_iBorderWidth + horizontalBarHeight))
            {
                legendBoxXY.m_verticalScrollBar.m_dMaximum = (ulong)(contentHeight - 2 * legendBoxXY.m_iBorderWidth - 1);
                legendBoxXY.m_verticalScrollBar.m_dLargeChange = (ulong)(long)(currentHeight - (2 * legendBoxXY.m_iBorderWidth + horizontalBarHeight));
            }
            else
            {
                legendBoxXY.m_verticalScrollBar.m_dValue = 0.0;
                legendBoxXY.m_verticalScrollBar.m_dLargeChange = legendBoxXY.m_verticalScrollBar.m_dMaximum + 1.0;
            }
            // Same rule across, using the vertical bar's width in place of the horizontal bar's
            // height.
            if (contentWidth - 2 * legendBoxXY.m_iBorderWidth > currentWidth - (2 * legendBoxXY.m_iBorderWidth + verticalBarWidth))
            {
                legendBoxXY.m_horizontalScrollBar.m_dMaximum = (ulong)(contentWidth - 2 * legendBoxXY.m_iBorderWidth - 1);
                legendBoxXY.m_horizontalScrollBar.m_dLargeChange = (ulong)(long)(currentWidth - (2 * legendBoxXY.m_iBorderWidth + verticalBarWidth));
            }
            else
            {
                legendBoxXY.m_horizontalScrollBar.m_dValue = 0.0;
                legendBoxXY.m_horizontalScrollBar.m_dLargeChange = legendBoxXY.m_horizontalScrollBar.m_dMaximum + 1.0;
            }
            boxHeight = currentHeight;
            boxWidth = currentWidth;
        }
        // Clamping to the minimum size happens after the scroll bars are set, so the stored size
        // can be larger than the size those scroll values were based on.
        if (boxWidth < ElvaRo.WPF.Charting.Views.LegendBoxBase.MinWidth)
        {
            boxWidth = ElvaRo.WPF.Charting.Views.LegendBoxBase.MinWidth;
        }
        if (boxHeight < ElvaRo.WPF.Charting.Views.LegendBoxBase.MinHeight)
        {
            boxHeight = ElvaRo.WPF.Charting.Views.LegendBoxBase.MinHeight;
        }
        // Final size goes to both the box fields and the layout that drawing reads.
        legendBoxXY.m_iHeight = boxHeight;
        legendBoxXY.m_iWidth = boxWidth;
        legendBoxXY.m_layoutInfo.Width = boxWidth;
        legendBoxXY.m_layoutInfo.Height = boxHeight;
        legendBoxXY.m_layoutInfo.ColumnCount = columnCount;
        legendBoxXY.m_layoutInfo.RowCount = rowCount;
        legendBoxXY.m_layoutInfo.ItemHeight = itemHeight;
        legendBoxXY.m_layoutInfo.ColumnWidth = columnWidth;
        legendBoxXY.m_layoutInfo.TextHeight = textHeight;
        // TextWidth is assigned titleLineCount, the largest line count found among the scale
        // titles.
        legendBoxXY.m_layoutInfo.TextWidth = titleLineCount;
        legendBoxXY.m_layoutInfo.TitleHeight = titleHeight;
        // Offsets come from rbllv; without a scale they stay at (0,0), except the title offset set
        // for checkboxes above.
        legendBoxXY.m_layoutInfo.ContentOrigin = scaleLocation;
        legendBoxXY.m_layoutInfo.Origin = titleLocation;
        legendBoxXY.m_layoutInfo.ItemOrigin = unitsLocation;
        return true;
    }

    /// <summary>
    /// Works out the top-left pixel of one visible box. After a chart size change the box is
    /// re-anchored, or keeps its stored spot if the user dragged it. With an unchanged size, a
    /// dragged box follows the drag and any other box is re-anchored. It then records the position
    /// in axis values and copies the position, padding, series, scale items and fonts into the
    /// layout.
    /// </summary>
    private void PositionLegendBox(int index, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, double width, double height, int padding)
    {
        chartWidth = (int)width;
        chartHeight = (int)height;
        ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBoxXY = view.m_listLegendBoxes[index];
        if (((object)legendBoxXY) == null || !legendBoxXY.m_bVisible)
        {
            return;
        }
        // The z-index flag is cleared while the series lists are gathered and restored afterwards,
        // so it has the same value when the call returns.
        bool applyZIndex = view.m_bApplyZIndex;
        view.m_bApplyZIndex = false;
        System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesList = view.GetSeriesInLegendBox(index);
        global::ElvaRo.RenderingDefinitions.SharedFont itemFont = legendBoxXY.m_fontSeriesTitle;
        global::ElvaRo.RenderingDefinitions.SharedFont categoryFont = legendBoxXY.m_fontCategory;
        _ = legendBoxXY.m_fontUnitsText;
        _ = legendBoxXY.m_fontValueText;
        if (((object)view.m_listPersistentRenderingLayers) == null)
        {
            view.m_listPersistentRenderingLayers = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase>();
        }
        System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase> intensitySeries = new System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase>(view.GetAllIntensitySeries_forLegendBox(index));
        System.Collections.Generic.List<object> scaleItems = new System.Collections.Generic.List<object>(intensitySeries.Count + view.m_listPersistentRenderingLayers.Count);
        scaleItems.AddRange(intensitySeries);
        scaleItems.AddRange(view.m_listPersistentRenderingLayers.ToArray());
        view.m_bApplyZIndex = applyZIndex;
        int x = 0;
        int y = 0;
        // Only the first visible box that sees a new size takes this branch, because lastHeight
        // and lastWidth are updated inside it.
        if (lastHeight != height || lastWidth != width)
        {
            if (legendBoxXY.m_bDraggedByUser)
            {
                x = legendBoxXY.m_iPositionX;
                y = legendBoxXY.m_iPositionY;
            }
            else
            {
                // Anchored with no offset and no margin inside the whole chart area.
                ElvaRo.WPF.Charting.PointInt position = rbllw(legendBoxXY.m_position, view, 0, 0, 0, legendBoxXY.m_shadow, legendBoxXY.m_layoutInfo.Width, legendBoxXY.m_layoutInfo.Height, chartWidth, chartHeight);
                x = position.X;
                y = position.Y;
                ElvaRo.WPF.Charting.LightningChart chart = view.m_Parent as ElvaRo.WPF.Charting.LightningChart;
                // With a visible chart title, top-anchored boxes move down by the title height
                // when its alignment value is 0 to 4, and bottom-anchored boxes move up when it is
                // 7 to 11. A title 30 high moves a TopLeft box from y 0 to 30.
                if (((object)chart) != null && ((object)chart.m_title) != null && chart.m_title.m_bVisible)
                {
                    if ((legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.TopLeft || legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.TopCenter || legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.TopRight) && 0 <= (int)chart.m_title.m_enumAlign && (int)chart.m_title.m_enumAlign <= 4)
                    {
                        y += (int)chart.m_title.rbnbf.Height;
                    }
                    else if ((legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.BottomLeft || legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.BottomCenter || legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.BottomRight) && 7 <= (int)chart.m_title.m_enumAlign && (int)chart.m_title.m_enumAlign <= 11)
                    {
                        y -= (int)chart.m_title.rbnbf.Height;
                    }
                }
            }
            lastHeight = height;
            lastWidth = width;
        }
        else if (legendBoxXY.m_bDraggedByUser)
        {
            // During a drag the box follows start plus offset. The relative position and the side
            // flags are recorded from the current rectangle: rect X 300 in a chart 800 wide with
            // right margin 50 gives 300 / 750 = 0.4.
            if (legendBoxXY.m_interactionState == ElvaRo.WPF.Charting.UserInteractiveObject.InteractionState.Drag)
            {
                ElvaRo.WPF.Charting.PointInt dragPosition = new ElvaRo.WPF.Charting.PointInt(legendBoxXY.m_itemDragStartX + legendBoxXY.m_itemDragOffsetX, legendBoxXY.m_itemDragStartY + legendBoxXY.m_itemDragOffsetY);
                legendBoxXY._itemDragOffsetX0 = (float)legendBoxXY.m_rectLegendBox.X / (chartWidth - (float)view.m_iMarginRight);
                legendBoxXY._itemDragOffsetY0 = (float)legendBoxXY.m_rectLegendBox.Y / (chartHeight - (float)view.m_iMarginBottom);
                legendBoxXY.m_bMouseXAtLeftOfGraph = (legendBoxXY.m_rectLegendBox.X <= view.m_iMarginLeft);
                legendBoxXY.m_bMouseXAtRightOfGraph = ((float)(chartWidth - view.m_iMarginRight) <= (float)legendBoxXY.m_rectLegendBox.X);
                legendBoxXY.m_bMouseYInsideGraph = ((float)view.m_iMarginTop <= (float)legendBoxXY.m_rectLegendBox.Y && (float)legendBoxXY.m_rectLegendBox.Y <= (float)(chartHeight - view.m_iMarginBottom));
                x = dragPosition.X;
                y = dragPosition.Y;
            }
            else
            {
                x = legendBoxXY.m_iPositionX;
                y = legendBoxXY.m_iPositionY;
            }
            // Dragged boxes keep their final pixel position in m_offset.
            legendBoxXY.m_offset.m_iX = x;
            legendBoxXY.m_offset.m_iY = y;
        }
        else
        {
            // This branch anchors relative to the box's own parent view, while the resize branch
            // passes the stored view.
            ElvaRo.WPF.Charting.PointInt position = rbllw(legendBoxXY.m_position, legendBoxXY.m_Parent as ElvaRo.WPF.Charting.Views.ViewBase, 0, 0, 0, legendBoxXY.m_shadow, legendBoxXY.m_layoutInfo.Width, legendBoxXY.m_layoutInfo.Height, chartWidth, chartHeight);
            x = position.X;
            y = position.Y;
            ElvaRo.WPF.Charting.LightningChart chart = view.m_Parent as ElvaRo.WPF.Charting.LightningChart;
            if (((object)chart) != null && ((object)chart.m_title) != null && chart.m_title.m_bVisible)
            {
                if ((legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.TopLeft || legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.TopCenter || legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.TopRight) && 0 <= (int)chart.m_title.m_enumAlign && (int)chart.m_title.m_enumAlign <= 4)
                {
                    y += (int)chart.m_title.rbnbf.Height;
                }
                else if ((legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.BottomLeft || legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.BottomCenter || legendBoxXY.m_position == ElvaRo.WPF.Charting.LegendBoxPosition.BottomRight) && 7 <= (int)chart.m_title.m_enumAlign && (int)chart.m_title.m_enumAlign <= 11)
                {
                    y -= (int)chart.m_title.rbnbf.Height;
                }
            }
        }
        legendBoxXY.m_iPositionX = x;
        legendBoxXY.m_iPositionY = y;
        // A change in box size frees all legend icon data of the view and records the new size, so
        // icon data is freed only when the size actually changes.
        if (legendBoxXY.m_layoutInfo.Width != legendBoxXY.m_iPreviousLegendBoxWidth || legendBoxXY.m_layoutInfo.Height != legendBoxXY.m_iPreviousLegendBoxHeight)
        {
            view.FreeAllLegendBoxIconData();
            legendBoxXY.m_iPreviousLegendBoxWidth = legendBoxXY.m_layoutInfo.Width;
            legendBoxXY.m_iPreviousLegendBoxHeight = legendBoxXY.m_layoutInfo.Height;
        }
        // Without axes assigned to the box, the first X and Y axes of the view are used, and the
        // top-left pixel is converted to axis values stored in rbkqc.
        ElvaRo.WPF.Charting.Axes.AxisX axisX = legendBoxXY.m_axisX;
        ElvaRo.WPF.Charting.Axes.AxisY axisY = legendBoxXY.m_axisY;
        if (((object)axisX) == null)
        {
            axisX = ((view.m_listXAxes != null) ? view.m_listXAxes[0] : null);
        }
        if (((object)axisY) == null)
        {
            axisY = ((view.m_listYAxes != null) ? view.m_listYAxes[0] : null);
        }
        axisX.CoordToValuePx(x, out double xValue, false);
        axisY.CoordToValueNonDPI(y, out double yValue);
        legendBoxXY.rbkqc = new ElvaRo.WPF.Charting.PointDouble2D(xValue, yValue);

        // Padding here is the caller's value, not the border-plus-5 value used while measuring.
        legendBoxXY.m_layoutInfo.X = x;
        legendBoxXY.m_layoutInfo.Y = y;
        legendBoxXY.m_layoutInfo.Padding = padding;
        ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Series = seriesList;
        ((global::LegendBoxXYLayout)legendBoxXY.m_layoutInfo).Items = scaleItems;
        legendBoxXY.m_layoutInfo.CategoryFont = categoryFont;
        legendBoxXY.m_layoutInfo.TitleFont = itemFont;
    }

    /// <summary>
    /// Sets columnCount, rowCount and columnWidth for one box. For SeriesType categorization it
    /// first counts one category title per series family present. Horizontal layouts give each
    /// entry a column and wrap into rows only for HorizontalRowSpan. Vertical layouts stack entries
    /// and headers by height and wrap into columns only for VerticalColumnSpan. minItemWidth, the
    /// widest scale item from MeasureLegendBox, sets the smallest column width.
    /// </summary>
    private static void MeasureItems(ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBox, ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewXY, int availableWidth, int availableHeight, System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesList, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, int minItemWidth, global::ElvaRo.RenderingDefinitions.SharedFont itemFont, global::ElvaRo.RenderingDefinitions.SharedFont categoryFont, int itemHeight, System.Collections.Generic.List<object> scaleItems, int layerCount, int legendBoxIndex, ref int columnCount, ref int rowCount, ref int columnWidth)
    {
        MeasureState state = default(MeasureState);
        state.LegendBoxIndex = legendBoxIndex;
        state.MeasureText = measureText;
        state.CategoryFont = categoryFont;
        state.ItemHeight = itemHeight;
        // Both maxima start near int.MinValue, so the first measured entry replaces them; if
        // nothing is measured, the Math.Max with columnWidth keeps 1.
        float maxWidth = -2.14748365E+09f;
        state.MaxCategoryWidth = int.MinValue;
        string itemText = "";
        global::ElvaRo.RenderingDefinitions.SharedFont valueFont = legendBox.m_fontValueText;
        bool onlyIntensitySeries = true;
        foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in seriesList)
        {
            if (!(series is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase) && series.m_bShowInLegendBox)
            {
                onlyIntensitySeries = false;
                break;
            }
        }
        state.ItemCount = 0;
        // Each family with at least one series shown in this box adds one title:
        // MeasureLegendTitle raises ItemCount by ref and receives the family's Has flag, and the
        // break stops further series of the same family. Two bar series and one area series in a
        // box add two titles.
        if (legendBox.m_enumCategorization == ElvaRo.WPF.Charting.LegendBoxCategorization.SeriesType)
        {
            if (((object)viewXY.m_listFreeformPointLineSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries freeformSeries in viewXY.m_listFreeformPointLineSeries)
                {
                    if (freeformSeries.m_bShowInLegendBox && freeformSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(17214), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasFreeformPointLineSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            foreach (ElvaRo.WPF.Charting.SeriesXY.PointLineSeries pointLineSeries in viewXY.m_listPointLineSeries)
            {
                if (pointLineSeries.m_bShowInLegendBox && pointLineSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                {
                    ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(17197), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasPointLineSeries, ref state.ItemCount);
                    break;
                }
            }
            if (((object)viewXY.m_listSampleDataSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries sampleDataSeries in viewXY.m_listSampleDataSeries)
                {
                    if (sampleDataSeries.m_bShowInLegendBox && sampleDataSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(17105), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasSampleDataSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            if (((object)viewXY.m_listSampleDataBlockSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries sampleDataBlockSeries in viewXY.m_listSampleDataBlockSeries)
                {
                    if (sampleDataBlockSeries.m_bShowInLegendBox && sampleDataBlockSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(17093), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasSampleDataBlockSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            foreach (ElvaRo.WPF.Charting.SeriesXY.ConstantLine constantLineSeries in viewXY.m_listConstantLineSeries)
            {
                if (constantLineSeries.m_bShowInLegendBox && constantLineSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                {
                    ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(16633), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasConstantLines, ref state.ItemCount);
                    break;
                }
            }
            if (((object)viewXY.m_listBarSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.BarSeries barSeries in viewXY.m_listBarSeries)
                {
                    if (barSeries.m_bShowInLegendBox && barSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(16616), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasBarSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            if (((object)viewXY.m_listBands) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.Band band in viewXY.m_listBands)
                {
                    if (band.m_bShowInLegendBox && band.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24304), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasBands, ref state.ItemCount);
                        break;
                    }
                }
            }
            foreach (ElvaRo.WPF.Charting.SeriesXY.AreaSeries areaSeries in viewXY.m_listAreaSeries)
            {
                if (areaSeries.m_bShowInLegendBox && areaSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                {
                    ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24318), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasAreaSeries, ref state.ItemCount);
                    break;
                }
            }
            foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeries highLowSeries in viewXY.m_listHighLowSeries)
            {
                if (highLowSeries.m_bShowInLegendBox && highLowSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                {
                    ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24292), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasHighLowSeries, ref state.ItemCount);
                    break;
                }
            }
            if (((object)viewXY.m_listIntensityGridSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries intensityGridSeries in viewXY.m_listIntensityGridSeries)
                {
                    if (intensityGridSeries.m_bShowInLegendBox && intensityGridSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24303), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasIntensityGridSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            foreach (ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries intensityMeshSeries in viewXY.m_listIntensityMeshSeries)
            {
                if (intensityMeshSeries.m_bShowInLegendBox && intensityMeshSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                {
                    ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24223), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasIntensityMeshSeries, ref state.ItemCount);
                    break;
                }
            }
            if (((object)viewXY.m_listPolygonSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.PolygonSeries polygonSeries in viewXY.m_listPolygonSeries)
                {
                    if (polygonSeries.m_bShowInLegendBox && polygonSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24200), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasPolygonSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            if (((object)viewXY.m_listStockStickSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.StockSeries stockSeries in viewXY.m_listStockStickSeries)
                {
                    if (stockSeries.m_bShowInLegendBox && stockSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24241), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasStockSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            if (((object)viewXY.m_listLineCollections) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.LineCollection lineCollection in viewXY.m_listLineCollections)
                {
                    if (lineCollection.m_bShowInLegendBox && lineCollection.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24255), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasLineCollections, ref state.ItemCount);
                        break;
                    }
                }
            }
            if (((object)viewXY.m_listLiteLineSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries liteLineSeries in viewXY.m_listLiteLineSeries)
                {
                    if (liteLineSeries.m_bShowInLegendBox && liteLineSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24171), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasLiteLineSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            if (((object)viewXY.m_listLiteFreeformLineSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries liteFreeformSeries in viewXY.m_listLiteFreeformLineSeries)
                {
                    if (liteFreeformSeries.m_bShowInLegendBox && liteFreeformSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24078), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasLiteFreeformLineSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            if (((object)viewXY.m_listDigitalLineSeries) != null)
            {
                foreach (ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries digitalLineSeries in viewXY.m_listDigitalLineSeries)
                {
                    if (digitalLineSeries.m_bShowInLegendBox && digitalLineSeries.m_iLegendBoxIndex == state.LegendBoxIndex)
                    {
                        ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24096), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasDigitalLineSeries, ref state.ItemCount);
                        break;
                    }
                }
            }
            // Any intensity layer with legend text adds one heat-map title, whatever legend box
            // index the layer has.
            foreach (ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase layerBase in viewXY.m_listPersistentRenderingLayers)
            {
                ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = layerBase as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                if (intensityLayer != null && intensityLayer.m_bShowTextInLegendBox)
                {
                    ElvaRo.WPF.Charting.Views.ViewBase.MeasureLegendTitle(state.MeasureText, tawgm.rbqwg(24028), legendBox.m_layoutInfo, ref ((global::LegendBoxXYLayout)legendBox.m_layoutInfo).HasHeatMaps, ref state.ItemCount);
                    break;
                }
            }
        }
        // Horizontal: each counted entry is one column, and the column width is the widest entry.
        if (legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.Horizontal || legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.HorizontalRowSpan)
        {
            _ = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim1;
            foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in seriesList)
            {
                // GetXAxisUnitScaleExtension both filters the series and supplies its text; series
                // from other boxes are skipped.
                if (!series.GetXAxisUnitScaleExtension(out itemText) || series.m_iLegendBoxIndex != state.LegendBoxIndex)
                {
                    continue;
                }
                int itemCount = state.ItemCount;
                state.ItemCount = itemCount + 1;
                ElvaRo.RenderingDefinitions.RectangleRD textSize = state.MeasureText.Invoke(itemText, itemFont);
                // Intensity series are sized as scale items by rbllx, which raises maxWidth
                // directly.
                if (series is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeriesBase)
                {
                    rbllx(legendBox, legendBox.m_legendBoxIntensityScale, onlyIntensitySeries, 4, state.MeasureText, ref maxWidth, intensitySeriesBase, intensitySeriesBase.m_palette, intensitySeriesBase.m_strUnitsText, ref textSize);
                    continue;
                }
                // Entry width is 4, plus checkbox + 4, plus icon + 4, plus text + 4. With checkbox
                // 18, icon 20 and text 60: 4 + 22 + 24 + 64 = 114.
                int entryWidth = 4;
                if (legendBox.m_bShowCheckboxes)
                {
                    entryWidth += legendBox.m_iCheckBoxSize + 4;
                }
                if (legendBox.m_bShowIcons)
                {
                    entryWidth += legendBox.m_iIconWidth + 4;
                }
                entryWidth += (int)(textSize.Width + 4f);
                if ((float)entryWidth > maxWidth)
                {
                    maxWidth = entryWidth;
                }
            }
            // Layer entries also count as columns. Their width depends on whether the title sits
            // above the scale or beside it.
            foreach (ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase layerBase in viewXY.m_listPersistentRenderingLayers)
            {
                if (layerBase is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer && intensityLayer.m_bShowTextInLegendBox)
                {
                    int itemCount = state.ItemCount;
                    state.ItemCount = itemCount + 1;
                    ElvaRo.RenderingDefinitions.RectangleRD titleSize = state.MeasureText.Invoke(intensityLayer.m_titleItem.m_strTitleText, itemFont);
                    int scaleSize = 0;
                    int layerWidth = 4;
                    int widestLabel = 0;
                    int minLabelWidth = 0;
                    int maxLabelWidth = 0;
                    // rblly fills the min, max and widest label widths for this layer's palette.
                    rblly(state.MeasureText, layerBase, intensityLayer.m_palette, valueFont, ref minLabelWidth, ref maxLabelWidth, ref widestLabel);
                    scaleSize = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim1;
                    _ = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim2;
                    if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == ElvaRo.WPF.Charting.SurfaceLegendBoxTitlePosition.Top)
                    {
                        if (legendBox.m_bShowCheckboxes)
                        {
                            layerWidth = legendBox.m_iCheckBoxSize + 4;
                        }
                        // Title on top: checkbox + 4 replaces the starting 4, then the wider of
                        // the title or scale plus widest label, plus 4. Checkbox 18, title 80,
                        // scale 100 and widest label 30 give 22 + 134 = 156.
                        layerWidth = ((!(titleSize.Width < (float)(scaleSize + widestLabel))) ? (layerWidth + ((int)titleSize.Width + 4)) : (layerWidth + (scaleSize + widestLabel + 4)));
                    }
                    else
                    {
                        if (legendBox.m_bShowCheckboxes)
                        {
                            layerWidth += legendBox.m_iCheckBoxSize;
                        }
                        // Title beside the scale: 4 + checkbox + title height + half the min label
                        // + scale + half the max label + 4, for example 4 + 18 + 16 + 10 + 100 +
                        // 12 + 4 = 164.
                        layerWidth += (int)titleSize.Height + minLabelWidth / 2 + scaleSize + maxLabelWidth / 2 + 4;
                    }
                    if (layerWidth > maxWidth)
                    {
                        maxWidth = layerWidth;
                    }
                }
            }
            // YAxes categorization adds one column for each Y axis that has a series in this box
            // and widens the category width to that axis title.
            if (legendBox.m_enumCategorization == ElvaRo.WPF.Charting.LegendBoxCategorization.YAxes && ((object)viewXY.m_listYAxes) != null && viewXY.m_listYAxes.Count != 0 && viewXY.m_listYAxes != null)
            {
                System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> axisSeries = viewXY.GetSeriesInLegendBox(state.LegendBoxIndex);
                int axisIndex = -1;
                foreach (ElvaRo.WPF.Charting.Axes.AxisY yAxis in viewXY.m_listYAxes)
                {
                    axisIndex++;
                    foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in axisSeries)
                    {
                        if (CountYAxisItem(series, yAxis, axisIndex, ref state))
                        {
                            break;
                        }
                    }
                }
            }
            // The layout's ScrollOffset sets the lowest category width.
            if (state.MaxCategoryWidth < legendBox.m_layoutInfo.ScrollOffset)
            {
                state.MaxCategoryWidth = legendBox.m_layoutInfo.ScrollOffset;
            }
            // Column width is the largest of 1, the widest entry, the widest category title and
            // minItemWidth.
            columnWidth = System.Math.Max(columnWidth, (int)maxWidth);
            columnWidth = System.Math.Max(columnWidth, state.MaxCategoryWidth);
            columnWidth = System.Math.Max(columnWidth, minItemWidth);
            columnCount = state.ItemCount;
            rowCount = 1;
            // Row span wrapping: 10 items 120 wide in 500 give ceil(1200 / 500) = 3 rows and
            // floor(10 / 3) = 3 columns. Since 9 < 10, rows grow to 4, giving a 3 by 4 grid.
            if (columnWidth * state.ItemCount > availableWidth && legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.HorizontalRowSpan)
            {
                rowCount = (int)System.Math.Ceiling(columnWidth * (float)state.ItemCount / availableWidth);
                if (rowCount > state.ItemCount)
                {
                    rowCount = state.ItemCount;
                }
                columnCount = (int)System.Math.Floor(state.ItemCount / (float)rowCount);
                // Columns stay fixed and rows are added until the grid holds every item.
                while (columnCount > 0 && columnCount * rowCount < state.ItemCount)
                {
                    rowCount++;
                }
            }
        }
        else
        {
            // Vertical: height is summed per entry and header, and rows are then derived from the
            // total height.
            SeriesTypeHeight typeHeight = default(SeriesTypeHeight);
            int totalHeight = 0;
            _ = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim2;
            foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in seriesList)
            {
                if (!series.GetXAxisUnitScaleExtension(out itemText) || series.m_iLegendBoxIndex != state.LegendBoxIndex)
                {
                    continue;
                }
                ElvaRo.RenderingDefinitions.RectangleRD textSize = state.MeasureText.Invoke(itemText, itemFont);
                // Each counted series adds one item height, including intensity series.
                totalHeight += state.ItemHeight;
                if (series is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeriesBase)
                {
                    rbllx(legendBox, legendBox.m_legendBoxIntensityScale, onlyIntensitySeries, 4, state.MeasureText, ref maxWidth, intensitySeriesBase, intensitySeriesBase.m_palette, intensitySeriesBase.m_strUnitsText, ref textSize);
                    continue;
                }
                // Entry width is 4 plus text, plus 4 when categorized, plus checkbox + 4 and icon
                // + 4 when shown.
                int entryWidth = 4;
                entryWidth += (int)textSize.Width;
                if (legendBox.m_enumCategorization != 0)
                {
                    entryWidth += 4;
                }
                if (legendBox.m_bShowCheckboxes)
                {
                    entryWidth += legendBox.m_iCheckBoxSize + 4;
                }
                if (legendBox.m_bShowIcons)
                {
                    entryWidth += legendBox.m_iIconWidth + 4;
                }
                if (entryWidth > maxWidth)
                {
                    maxWidth = entryWidth;
                }
            }
            // For layers the labels are measured here from the palette's rblhg steps, using the
            // layer's value format; the widest label covers every step, the min label and the last
            // label.
            foreach (ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase layerBase in viewXY.m_listPersistentRenderingLayers)
            {
                if (!(layerBase is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer))
                {
                    continue;
                }
                if (intensityLayer.m_bShowTextInLegendBox)
                {
                    totalHeight += state.ItemHeight;
                    ElvaRo.RenderingDefinitions.RectangleRD titleSize = state.MeasureText.Invoke(intensityLayer.m_titleItem.m_strTitleText, itemFont);
                    int scaleSize = 0;
                    int layerWidth = 4;
                    int widestLabel = 0;
                    int minLabelWidth = 0;
                    int maxLabelWidth = 0;
                    string minValueText = intensityLayer.m_palette.m_dMinValue.ToString(intensityLayer.m_strLegendBoxValuesFormat);
                    ElvaRo.RenderingDefinitions.RectangleRD labelSize = state.MeasureText.Invoke(minValueText, valueFont);
                    minLabelWidth = (int)labelSize.Width;
                    int stepCount = intensityLayer.m_palette.rblhg.Count;
                    // Stops one short of the last step, which is measured on its own as the max
                    // label: with 5 steps, steps 0 to 3 are in the loop and step 4 is the max
                    // label.
                    for (int i = 0; i < stepCount - 1; i++)
                    {
                        labelSize = state.MeasureText.Invoke(intensityLayer.m_palette.rblhg[i].m_dMaxValue.ToString(intensityLayer.m_strLegendBoxValuesFormat), valueFont);
                        if (widestLabel < labelSize.Width)
                        {
                            widestLabel = (int)labelSize.Width;
                        }
                    }
                    if (0 < stepCount)
                    {
                        labelSize = state.MeasureText.Invoke(intensityLayer.m_palette.rblhg[stepCount - 1].m_dMaxValue.ToString(intensityLayer.m_strLegendBoxValuesFormat), valueFont);
                        maxLabelWidth = (int)labelSize.Width;
                    }
                    if (widestLabel < minLabelWidth)
                    {
                        widestLabel = minLabelWidth;
                    }
                    if (widestLabel < maxLabelWidth)
                    {
                        widestLabel = maxLabelWidth;
                    }
                    scaleSize = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim2;
                    _ = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim1;
                    // Title on top: the lead becomes the larger of checkbox and half the min
                    // label, plus 4. A title narrower than the scale adds scale + 4 + widest + 4;
                    // a title narrower than scale plus widest adds scale + widest + 4; otherwise
                    // title + 4.
                    if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == ElvaRo.WPF.Charting.SurfaceLegendBoxTitlePosition.Top)
                    {
                        if (legendBox.m_bShowCheckboxes)
                        {
                            layerWidth = System.Math.Max(legendBox.m_iCheckBoxSize, minLabelWidth / 2) + 4;
                        }
                        layerWidth = ((!(titleSize.Width < (float)scaleSize)) ? ((!(titleSize.Width < (float)(scaleSize + widestLabel))) ? (layerWidth + ((int)titleSize.Width + 4)) : (layerWidth + (scaleSize + widestLabel + 4))) : (layerWidth + (scaleSize + 4 + widestLabel + 4)));
                    }
                    else
                    {
                        // Title beside the scale: the largest of title height, half the min label
                        // and checkbox, then scale + 4 + widest label + 4.
                        int titleExtent = (int)titleSize.Height;
                        titleExtent = System.Math.Max(titleExtent, minLabelWidth / 2);
                        if (legendBox.m_bShowCheckboxes)
                        {
                            titleExtent = System.Math.Max(titleExtent, legendBox.m_iCheckBoxSize);
                        }
                        layerWidth += titleExtent + scaleSize + 4 + widestLabel + 4;
                    }
                    if (layerWidth > maxWidth)
                    {
                        maxWidth = layerWidth;
                    }
                }
            }
            // Header height is added on top of the entry rows.
            typeHeight.Height = 0;
            if (legendBox.m_enumCategorization == ElvaRo.WPF.Charting.LegendBoxCategorization.SeriesType)
            {
                System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> all2DSeries = viewXY.GetAll2DSeries();
                // The type of a plain object matches no series, so the first matching series adds
                // a header. After that a header is added at each change of type among matching
                // series, in GetAll2DSeries order: Bar, Bar, Area, Bar gives 3 headers.
                System.Type lastType = new object().GetType();
                foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in all2DSeries)
                {
                    CountSeriesType(series, ref lastType, ref state, ref typeHeight);
                }
                // layerCount includes intensity layers whose text is hidden, so one header row is
                // added whenever any intensity layer exists.
                if (layerCount > 0)
                {
                    typeHeight.Height += state.ItemHeight;
                }
            }
            else if (legendBox.m_enumCategorization == ElvaRo.WPF.Charting.LegendBoxCategorization.YAxes)
            {
                // One header for each Y axis that has a series shown in the legend.
                // CountYAxisCategory checks the axis index and visibility but not the box index.
                AxisCategoryCount axisCount = default(AxisCategoryCount);
                axisCount.Count = 0;
                int axisIndex = -1;
                if (((object)viewXY.m_listYAxes) != null)
                {
                    System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> axisSeries = viewXY.GetSeriesInLegendBox(state.LegendBoxIndex);
                    foreach (ElvaRo.WPF.Charting.Axes.AxisY yAxis in viewXY.m_listYAxes)
                    {
                        axisIndex++;
                        foreach (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series in axisSeries)
                        {
                            if (CountYAxisCategory(series, yAxis, axisIndex, ref state, ref axisCount))
                            {
                                break;
                            }
                        }
                    }
                }
                typeHeight.Height += axisCount.Count * state.ItemHeight;
            }
            // Entries plus headers, in pixels.
            int contentHeight = totalHeight + typeHeight.Height;
            int checkboxWidth = 0;
            // Room for a checkbox beside category titles is added only when the box has scale
            // items.
            if (legendBox.m_bShowCheckboxes && 0 < scaleItems.Count)
            {
                checkboxWidth = legendBox.m_iCheckBoxSize + 4;
            }
            if (state.MaxCategoryWidth < legendBox.m_layoutInfo.ScrollOffset)
            {
                state.MaxCategoryWidth = legendBox.m_layoutInfo.ScrollOffset;
            }
            columnWidth = (int)System.Math.Max(columnWidth, maxWidth);
            columnWidth = System.Math.Max(columnWidth, minItemWidth);
            columnWidth = System.Math.Max(columnWidth, state.MaxCategoryWidth + checkboxWidth);
            // Rows are the total height divided by item height, truncated: 5 entries of 22 plus 2
            // headers give 154 / 22 = 7.
            rowCount = (int)(contentHeight / (float)state.ItemHeight);
            // Column span: 154 high in 60 gives ceil(2.57) = 3 columns and 154 / 3 / 22 = 2 rows.
            // Since 6 < 7, columns grow to 4. Without wrapping, columnCount keeps the caller's
            // value.
            if (contentHeight > availableHeight && legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.VerticalColumnSpan)
            {
                columnCount = (int)System.Math.Ceiling(contentHeight / (float)availableHeight);
                rowCount = (int)(contentHeight / (float)columnCount / state.ItemHeight);
                while (rowCount > 0 && columnCount * rowCount < contentHeight / state.ItemHeight)
                {
                    columnCount++;
                }
            }
        }
    }

    /// <summary>
    /// Measures one scale item into the shared accumulators, which only grow across calls: title,
    /// units and label sizes, and maxItemWidth through rbllx. It rebuilds the palette's step caches
    /// when stale. scaleItemHeight is assigned, not maximised, on each call, but it is built from
    /// the accumulated maxima.
    /// </summary>
    internal static void rbllu(ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox, ElvaRo.WPF.Charting.Views.LegendBoxSurfaces scaleSettings, bool onlyIntensitySeries, ElvaRo.WPF.Charting.LegendBoxLayout layout, int spacing, global::ElvaRo.RenderingDefinitions.SharedFont titleFont, global::ElvaRo.RenderingDefinitions.SharedFont unitsFont, global::ElvaRo.RenderingDefinitions.SharedFont valueFont, int scaleBorder, object scaleItem, ElvaRo.WPF.Charting.ValueRangePalette palette, ElvaRo.WPF.Charting.Titles.BorderedFilledTitle title, string unitsText, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, ref int titleWidth, ref int titleHeight, ref int unitsWidth, ref int unitsHeight, ref int minLabelWidth, ref int labelHeight, ref int firstLabelWidth, ref int lastLabelMaxWidth, ref int firstLabelHeight, ref int lastLabelWidth, ref float maxItemWidth, ref int scaleItemHeight, ref int titleLineCount)
    {
        int size = 0;
        string[] titleLines = title.m_strTitleText.Split('\n');
        if (titleLineCount < titleLines.Length)
        {
            titleLineCount = titleLines.Length;
        }
        if (scaleSettings.m_surfaceScaleTitlePosition == ElvaRo.WPF.Charting.SurfaceLegendBoxTitlePosition.Top)
        {
            size = (int)measureText.Invoke(titleLines[0], titleFont).Height;
            if (titleHeight < size * titleLines.Length)
            {
                titleHeight = size * titleLines.Length;
            }
            foreach (string line in titleLines)
            {
                int lineWidth = (int)measureText.Invoke(line, titleFont).Width;
                if (titleWidth < lineWidth)
                {
                    titleWidth = lineWidth;
                }
            }
        }
        else
        {
            int lineHeight = (int)measureText.Invoke(titleLines[0], titleFont).Height;
            if (titleWidth < lineHeight * titleLines.Length)
            {
                titleWidth = lineHeight * titleLines.Length;
            }
            foreach (string line in titleLines)
            {
                size = (int)measureText.Invoke(line, titleFont).Width;
                if (titleHeight < size)
                {
                    titleHeight = size;
                }
            }
        }
        string strText = unitsText;
        bool scaleVisible = scaleSettings.m_bVisible;
        // Units are measured only when the scale is visible and the text is not empty, with the
        // same multi-line rule as a title on top.
        if (scaleVisible && !string.IsNullOrEmpty(strText))
        {
            string[] unitsLines = strText.Split('\n');
            size = (int)measureText.Invoke(unitsLines[0], unitsFont).Height;
            if (unitsHeight < size * unitsLines.Length)
            {
                unitsHeight = size * unitsLines.Length;
            }
            foreach (string line in unitsLines)
            {
                int lineWidth = (int)measureText.Invoke(line, unitsFont).Width;
                if (unitsWidth < lineWidth)
                {
                    unitsWidth = lineWidth;
                }
            }
        }
        // Only a polar point-line series can turn palette use off, when its color style is the
        // zero value; every other item keeps it on.
        bool usesPalette = true;
        if (scaleItem is ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar)
        {
            usesPalette = ((uint)(scaleItem as ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar).m_ColorStyle != 0);
        }
        else if (scaleItem is ElvaRo.WPF.Charting.SeriesPolar.IntensityGridSeriesPolar)
        {
            usesPalette = true;
        }
        else if (scaleItem is ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)
        {
            usesPalette = true;
        }
        else if (scaleItem is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase)
        {
            usesPalette = true;
        }
        else if (scaleItem is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
        {
            usesPalette = true;
        }
        if (((object)palette) != null && usesPalette)
        {
            // The caches are rebuilt when either is missing or its count differs from m_listSteps;
            // later code indexes rblhg by step.
            int stepCount = ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0);
            if (palette.rblhf == null || palette.rblhf.Count != stepCount || palette.rblhg == null || palette.rblhg.Count != stepCount)
            {
                palette.rblhk();
            }
            if (scaleVisible && rbllz(palette))
            {
                string labelText = "";
                ElvaRo.RenderingDefinitions.RectangleRD labelSize = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                // Step -1 asks rblma for the min-value label. A null or empty result leaves the
                // size empty, so it measures as zero.
                labelText = rblma(scaleItem, palette, -1);
                if (!string.IsNullOrEmpty(labelText))
                {
                    labelSize = measureText.Invoke(labelText, valueFont);
                }
                // minLabelWidth keeps the largest min label seen, while firstLabelWidth and
                // firstLabelHeight end up holding this item's min label.
                if (palette.m_bShowMinValueLegendLabel)
                {
                    if (firstLabelWidth < labelSize.Width)
                    {
                        firstLabelWidth = (int)labelSize.Width;
                    }
                    firstLabelWidth = (int)labelSize.Width;
                    if (minLabelWidth < labelSize.Width)
                    {
                        minLabelWidth = (int)labelSize.Width;
                    }
                    if (labelHeight < labelSize.Height)
                    {
                        labelHeight = (int)labelSize.Height;
                    }
                    firstLabelHeight = (int)labelSize.Height;
                }
                // Each shown step label can raise labelHeight. The last step's width also sets
                // lastLabelWidth for this item and raises lastLabelMaxWidth.
                for (int j = 0; j < palette.rblhg.Count; j++)
                {
                    if (palette.rblhg[j].m_bShowLegendLabel)
                    {
                        labelText = rblma(scaleItem, palette, j);
                        labelSize = measureText.Invoke(labelText, valueFont);
                        if (labelHeight < labelSize.Height)
                        {
                            labelHeight = (int)labelSize.Height;
                        }
                        if (j == palette.rblhg.Count - 1)
                        {
                            if (lastLabelMaxWidth < labelSize.Width)
                            {
                                lastLabelMaxWidth = (int)labelSize.Width;
                            }
                            lastLabelWidth = (int)labelSize.Width;
                        }
                    }
                }
            }
        }
        // The title and palette are picked again by item type to decide showLabels; for other
        // types the palette stays null and showLabels is false.
        string scaleTitle = "";
        bool showLabels = true;
        ElvaRo.WPF.Charting.ValueRangePalette itemPalette = null;
        if (scaleItem is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeriesBase)
        {
            scaleTitle = intensitySeriesBase.m_title.m_strTitleText;
            itemPalette = intensitySeriesBase.m_palette;
        }
        else if (scaleItem is ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)
        {
            ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase surfaceSeries3DBase = scaleItem as ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase;
            scaleTitle = surfaceSeries3DBase.m_title.m_strTitleText;
            itemPalette = surfaceSeries3DBase.m_palette;
        }
        else if (scaleItem is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
        {
            ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = scaleItem as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
            scaleTitle = intensityLayer.m_titleItem.m_strTitleText;
            itemPalette = intensityLayer.m_palette;
        }
        else if (scaleItem is ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar)
        {
            ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar pointLineSeriesPolar = scaleItem as ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar;
            scaleTitle = pointLineSeriesPolar.m_title.m_strTitleText;
            itemPalette = pointLineSeriesPolar.m_palette;
        }
        else if (scaleItem is ElvaRo.WPF.Charting.SeriesPolar.IntensityGridSeriesPolar)
        {
            ElvaRo.WPF.Charting.SeriesPolar.IntensityGridSeriesPolar intensityGridSeriesPolar = scaleItem as ElvaRo.WPF.Charting.SeriesPolar.IntensityGridSeriesPolar;
            scaleTitle = intensityGridSeriesPolar.m_title.m_strTitleText;
            itemPalette = intensityGridSeriesPolar.m_palette;
        }
        bool hasLabels = scaleVisible && rbllz(itemPalette);
        showLabels = (((object)itemPalette) != null && hasLabels);
        // The scale title is measured in the title font so rbllx can widen maxItemWidth.
        ElvaRo.RenderingDefinitions.RectangleRD measure = measureText.Invoke(scaleTitle, titleFont);
        rbllx(legendBox, scaleSettings, onlyIntensitySeries, spacing, measureText, ref maxItemWidth, scaleItem, palette, unitsText, ref measure);
        // Horizontal with title on top: 2 spacings and the title, then, with labels, the scale
        // thickness plus border and the taller of label or units, then one spacing. With 4, 16,
        // 20, 2 and 12: 8 + 16 + 22 + 12 + 4 = 62.
        if (legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.Horizontal || legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.HorizontalRowSpan)
        {
            if (scaleSettings.m_surfaceScaleTitlePosition == ElvaRo.WPF.Charting.SurfaceLegendBoxTitlePosition.Top)
            {
                scaleItemHeight = spacing * 2;
                scaleItemHeight += titleHeight;
                if (showLabels)
                {
                    scaleItemHeight += scaleSettings.m_iScaleSizeDim2 + scaleBorder;
                    scaleItemHeight = ((labelHeight < unitsHeight) ? (scaleItemHeight + unitsHeight) : (scaleItemHeight + labelHeight));
                }
                else if (scaleSettings.m_iScaleSizeDim2 + scaleBorder < unitsHeight)
                {
                    scaleItemHeight += unitsHeight;
                }
                else if (scaleVisible)
                {
                    scaleItemHeight += scaleSettings.m_iScaleSizeDim2 + scaleBorder;
                }
                scaleItemHeight += spacing;
            }
            else
            {
                // Title beside the scale: spacing, then the larger of title height and scale
                // extent plus label or units height, then spacing. Label 12, units 10, title 16
                // and extent 22 give 4 + 34 + 4 = 42.
                scaleItemHeight = spacing;
                int scaleExtent = scaleSettings.m_iScaleSizeDim2 + scaleBorder;
                if (showLabels)
                {
                    if (labelHeight < unitsHeight)
                    {
                        scaleItemHeight = ((titleHeight < scaleExtent + unitsHeight) ? (scaleItemHeight + (scaleExtent + unitsHeight)) : (scaleItemHeight + titleHeight));
                    }
                    else if (titleHeight < scaleExtent + labelHeight)
                    {
                        scaleItemHeight += scaleExtent + labelHeight;
                    }
                    else
                    {
                        scaleItemHeight += titleHeight;
                    }
                }
                else
                {
                    // Without labels, spacing and labelHeight are added to the extent; labelHeight
                    // can still be 0 here.
                    int labeledExtent = scaleExtent + spacing + labelHeight;
                    if (titleHeight < labeledExtent)
                    {
                        scaleItemHeight = ((!(labeledExtent < unitsHeight)) ? (scaleItemHeight + labeledExtent) : (scaleItemHeight + unitsHeight));
                    }
                    else if (titleHeight < unitsHeight)
                    {
                        scaleItemHeight += unitsHeight;
                    }
                    else
                    {
                        scaleItemHeight += titleHeight;
                    }
                }
                scaleItemHeight += spacing;
            }
        }
        else if (scaleSettings.m_surfaceScaleTitlePosition == ElvaRo.WPF.Charting.SurfaceLegendBoxTitlePosition.Top)
        {
            // Vertical with title on top: the larger of title and 4 spacings, half the first label
            // height, half lastLabelWidth and 4 spacings. With 16, 6, 15 and 16 that is 53; a
            // visible scale adds units 10, length 100 and border 2, giving 165.
            scaleItemHeight = System.Math.Max(titleHeight, spacing * 4) + firstLabelHeight / 2 + lastLabelWidth / 2 + spacing * 4;
            if (scaleVisible)
            {
                scaleItemHeight += unitsHeight + scaleSettings.m_iScaleSizeDim1 + scaleBorder;
            }
        }
        else
        {
            // Title beside the scale: 4 spacings plus the halves, plus the scale when visible,
            // raised if needed to a floor that also counts title and units heights.
            scaleItemHeight = spacing + spacing + firstLabelHeight / 2 + lastLabelWidth / 2 + spacing + spacing;
            if (scaleVisible)
            {
                scaleItemHeight += scaleSettings.m_iScaleSizeDim1 + scaleBorder + unitsHeight;
            }
            if (scaleItemHeight < spacing + titleHeight + spacing + firstLabelHeight / 2 + lastLabelWidth / 2 + spacing + unitsHeight + spacing)
            {
                scaleItemHeight = spacing + titleHeight + spacing + firstLabelHeight / 2 + lastLabelWidth / 2 + spacing + unitsHeight + spacing;
            }
        }
        // The row must fit a checkbox plus 2 spacings, for example 18 + 8 = 26.
        if (legendBox.m_bShowCheckboxes && scaleItemHeight < legendBox.m_iCheckBoxSize + spacing * 2)
        {
            scaleItemHeight = legendBox.m_iCheckBoxSize + spacing * 2;
        }
    }

    /// <summary>
    /// Turns the measured sizes into offsets for the title, scale and units inside one scale item,
    /// then moves all three in by the box border. Horizontal layouts lay the scale's length (dim1)
    /// along X and its thickness (dim2) along Y; vertical layouts swap them. A hidden scale counts
    /// as zero in both.
    /// </summary>
    internal static void rbllv(ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox, ElvaRo.WPF.Charting.Views.LegendBoxSurfaces scaleSettings, int titleWidth, int titleHeight, int unitsWidth, int unitsHeight, int minLabelWidth, int labelHeight, int firstLabelWidth, int lastLabelMaxWidth, int firstLabelHeight, int lastLabelWidth, float maxItemWidth, int scaleItemHeight, bool hasLabels, global::ElvaRo.RenderingDefinitions.SharedFont unitsFont, int scaleBorder, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, ref ElvaRo.WPF.Charting.PointInt titleLocation, ref ElvaRo.WPF.Charting.PointInt scaleLocation, ref ElvaRo.WPF.Charting.PointInt unitsLocation)
    {
        ElvaRo.WPF.Charting.LegendBoxLayout layout = legendBox.m_layout;
        _ = labelHeight / 2;
        int scaleSizeY = 0;
        int scaleSizeX = 0;
        if (layout == ElvaRo.WPF.Charting.LegendBoxLayout.Horizontal || layout == ElvaRo.WPF.Charting.LegendBoxLayout.HorizontalRowSpan)
        {
            if (scaleSettings.m_bVisible)
            {
                scaleSizeY = scaleSettings.m_iScaleSizeDim2;
                scaleSizeX = scaleSettings.m_iScaleSizeDim1;
            }
            bool labelOffsetAdded = false;
            bool checkboxOffsetAdded = false;
            if (scaleSettings.m_surfaceScaleTitlePosition == ElvaRo.WPF.Charting.SurfaceLegendBoxTitlePosition.Top)
            {
                // Title on top starts at (8, 8), or at (8, 7) when the scale is hidden;
                // categorized boxes move it 8 right, and the scale starts 12 down plus the title
                // height.
                titleLocation = new ElvaRo.WPF.Charting.PointInt(8, 8 - (!scaleSettings.m_bVisible ? 1 : 0));
                if (legendBox.IsCategorized())
                {
                    titleLocation.X += 8;
                }
                scaleLocation = new ElvaRo.WPF.Charting.PointInt(8, 12);
                scaleLocation.Y += titleHeight;
            }
            else
            {
                // Title beside the scale: the title's Y is the item height minus 4, and the scale
                // starts after the title width plus half the first label width.
                titleLocation = new ElvaRo.WPF.Charting.PointInt(4, scaleItemHeight - 4);
                scaleLocation = new ElvaRo.WPF.Charting.PointInt(4 + titleWidth + 4 + firstLabelWidth / 2, 8);
                labelOffsetAdded = true;
            }
            // With labels and checkboxes, both move by checkbox + 4 when half the first label is
            // narrower than the checkbox, otherwise by half the label + 4. First label 40 against
            // checkbox 18 gives 20 + 4 = 24. The flags record which shift was made, so the icon
            // step does not repeat it.
            if (hasLabels)
            {
                if (legendBox.m_bShowCheckboxes)
                {
                    if ((float)(firstLabelWidth / 2) < (float)legendBox.m_iCheckBoxSize)
                    {
                        titleLocation.X += legendBox.m_iCheckBoxSize + 4;
                        scaleLocation.X += legendBox.m_iCheckBoxSize + 4;
                        checkboxOffsetAdded = true;
                    }
                    else
                    {
                        titleLocation.X += firstLabelWidth / 2 + 4;
                        scaleLocation.X += firstLabelWidth / 2 + 4;
                        labelOffsetAdded = true;
                    }
                }
                // Icons add the icon width only when checkboxes are shown and the checkbox shift
                // was not made; in the wide-label case they add half the first label + 4 unless
                // that shift was already made.
                if (legendBox.m_bShowIcons)
                {
                    if ((float)(firstLabelWidth / 2) < (float)legendBox.m_iCheckBoxSize)
                    {
                        if (!checkboxOffsetAdded && legendBox.m_bShowCheckboxes)
                        {
                            scaleLocation.X += legendBox.m_iIconWidth + 4;
                        }
                    }
                    else if (!labelOffsetAdded)
                    {
                        scaleLocation.X += firstLabelWidth / 2 + 4;
                    }
                }
                else if (!legendBox.m_bShowCheckboxes && !labelOffsetAdded)
                {
                    scaleLocation.X += firstLabelWidth / 2;
                }
                // Units go right of the scale end, past the border, half the last label and 4, and
                // below the scale: scale X 30, length 100, border 2 and last label 24 give 30 +
                // 100 + 2 + 12 + 4 = 148.
                unitsLocation = new ElvaRo.WPF.Charting.PointInt(scaleLocation.X + scaleSizeX + scaleBorder + lastLabelMaxWidth / 2 + 4, scaleLocation.Y + scaleSizeY + 4 + scaleBorder);
            }
            else
            {
                // Without labels, the checkbox shift is applied if not yet made, and units sit
                // right of the scale at the scale's own Y.
                if (legendBox.m_bShowCheckboxes && !checkboxOffsetAdded)
                {
                    titleLocation.X += legendBox.m_iCheckBoxSize + 4;
                    scaleLocation.X += legendBox.m_iCheckBoxSize + 4;
                }
                unitsLocation = new ElvaRo.WPF.Charting.PointInt(scaleLocation.X + scaleSizeX + scaleBorder + 4, scaleLocation.Y);
            }
        }
        else
        {
            if (scaleSettings.m_bVisible)
            {
                scaleSizeY = scaleSettings.m_iScaleSizeDim1;
                scaleSizeX = scaleSettings.m_iScaleSizeDim2;
            }
            if (scaleSettings.m_surfaceScaleTitlePosition == ElvaRo.WPF.Charting.SurfaceLegendBoxTitlePosition.Top)
            {
                // Vertical with title on top: the scale is pushed down by the title height, or by
                // half the last label width when that is larger and labels exist. Both positions
                // then move 4 right, plus checkbox + 4 and 12 more for categorized boxes.
                titleLocation = new ElvaRo.WPF.Charting.PointInt(4, 9);
                scaleLocation = new ElvaRo.WPF.Charting.PointInt(4, 12);
                if (titleHeight < lastLabelWidth / 2 && hasLabels)
                {
                    scaleLocation.Y += lastLabelWidth / 2;
                }
                else
                {
                    scaleLocation.Y += titleHeight;
                }
                titleLocation.X += 4;
                scaleLocation.X += 4;
                if (legendBox.m_bShowCheckboxes)
                {
                    titleLocation.X += legendBox.m_iCheckBoxSize + 4;
                    scaleLocation.X += legendBox.m_iCheckBoxSize + 4;
                }
                if (legendBox.IsCategorized())
                {
                    titleLocation.X += 12;
                    scaleLocation.X += 12;
                }
            }
            else
            {
                // Title beside the scale: the scale starts after the checkbox + 8 and the title
                // width (or the title + 4). It moves down when the title is taller than the scale,
                // never sits above half a label height, and the title's Y is set to the scale's
                // bottom.
                titleLocation = new ElvaRo.WPF.Charting.PointInt(16, 0);
                scaleLocation = new ElvaRo.WPF.Charting.PointInt(4, 8);
                if (legendBox.m_bShowCheckboxes)
                {
                    scaleLocation.X += legendBox.m_iCheckBoxSize + 8 + titleWidth;
                    titleLocation.X += legendBox.m_iCheckBoxSize + 4;
                }
                else
                {
                    scaleLocation.X += titleWidth + 4;
                }
                if (scaleSizeY < titleHeight)
                {
                    scaleLocation.Y += titleHeight - scaleSizeY;
                }
                if (scaleLocation.Y < labelHeight / 2)
                {
                    scaleLocation.Y = labelHeight / 2;
                }
                titleLocation.Y = scaleLocation.Y + scaleSizeY;
                if (legendBox.IsCategorized())
                {
                    titleLocation.X += 8;
                    unitsLocation.X += 8;
                    scaleLocation.X += 8;
                }
            }
            // With labels, units go right of the scale thickness and below its end, plus half the
            // first label height.
            if (hasLabels)
            {
                unitsLocation = new ElvaRo.WPF.Charting.PointInt(scaleLocation.X + scaleSizeX + scaleBorder + 4, scaleLocation.Y + scaleSizeY + scaleBorder + 4 + firstLabelHeight / 2);
            }
            else
            {
                unitsLocation = new ElvaRo.WPF.Charting.PointInt(scaleLocation.X + scaleBorder + 4, scaleLocation.Y + scaleSizeY + 4 + scaleBorder);
            }
            // The 8-pixel drop is applied after the units offset was computed, so units do not
            // include it.
            scaleLocation.Y += 8;
        }
        // All three offsets so far are relative to the inner edge and move in by the border width.
        int borderWidth = legendBox.m_iBorderWidth;
        titleLocation.X += borderWidth;
        titleLocation.Y += borderWidth;
        scaleLocation.X += borderWidth;
        scaleLocation.Y += borderWidth;
        unitsLocation.X += borderWidth;
        unitsLocation.Y += borderWidth;
    }

    /// <summary>
    /// Maps a position to a top-left pixel for a box in an area. Corner and edge cases keep margin
    /// from the edges and centre with half the area minus half the box. A visible shadow pushes the
    /// box inward on whichever side its offset points: TopRight in 800 with box 150 and shadow X +5
    /// gives 645.
    /// </summary>
    internal static ElvaRo.WPF.Charting.PointInt rbllw(ElvaRo.WPF.Charting.LegendBoxPosition position, ElvaRo.WPF.Charting.Views.ViewBase viewBase, int offsetX, int offsetY, int margin, ElvaRo.WPF.Charting.Shadow shadow, int boxWidth, int boxHeight, int areaWidth, int areaHeight)
    {
        bool shadowVisible = shadow.m_bVisible;
        int x = 0;
        int y = 0;
        switch (position)
        {
        // Manual is placed like TopLeft: at the margin, moved in past a negative shadow offset.
        case ElvaRo.WPF.Charting.LegendBoxPosition.Manual:
            x = margin;
            y = margin;
            if (shadowVisible)
            {
                if (shadow.m_offset.m_iX < 0)
                {
                    x -= shadow.m_offset.m_iX;
                }
                if (shadow.m_offset.m_iY < 0)
                {
                    y -= shadow.m_offset.m_iY;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.TopLeft:
            x = margin;
            y = margin;
            if (shadowVisible)
            {
                if (shadow.m_offset.m_iX < 0)
                {
                    x -= shadow.m_offset.m_iX;
                }
                if (shadow.m_offset.m_iY < 0)
                {
                    y -= shadow.m_offset.m_iY;
                }
            }
            break;
        // A positive shadow X moves centred boxes left, while a negative one leaves them in place.
        case ElvaRo.WPF.Charting.LegendBoxPosition.TopCenter:
            x = areaWidth / 2 - boxWidth / 2;
            y = margin;
            if (shadowVisible)
            {
                if (0 < shadow.m_offset.m_iX)
                {
                    x -= shadow.m_offset.m_iX;
                }
                if (shadow.m_offset.m_iY < 0)
                {
                    y -= shadow.m_offset.m_iY;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.TopRight:
            x = areaWidth - boxWidth - margin;
            y = margin;
            if (shadowVisible)
            {
                if (0 < shadow.m_offset.m_iX)
                {
                    x -= shadow.m_offset.m_iX;
                }
                if (shadow.m_offset.m_iY < 0)
                {
                    y -= shadow.m_offset.m_iY;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.BottomLeft:
            x = margin;
            y = areaHeight - boxHeight - margin;
            if (shadowVisible)
            {
                if (shadow.m_offset.m_iX < 0)
                {
                    x -= shadow.m_offset.m_iX;
                }
                if (0 < shadow.m_offset.m_iY)
                {
                    y -= shadow.m_offset.m_iY;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.BottomCenter:
            x = areaWidth / 2 - boxWidth / 2;
            y = areaHeight - boxHeight - margin;
            if (shadowVisible)
            {
                if (0 < shadow.m_offset.m_iX)
                {
                    x -= shadow.m_offset.m_iX;
                }
                if (0 < shadow.m_offset.m_iY)
                {
                    y -= shadow.m_offset.m_iY;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.BottomRight:
            x = areaWidth - boxWidth - margin;
            y = areaHeight - boxHeight - margin;
            if (shadowVisible)
            {
                if (0 < shadow.m_offset.m_iX)
                {
                    x -= shadow.m_offset.m_iX;
                }
                if (0 < shadow.m_offset.m_iY)
                {
                    y -= shadow.m_offset.m_iY;
                }
            }
            break;
        // Side-centred cases adjust X for the shadow only; Y stays centred.
        case ElvaRo.WPF.Charting.LegendBoxPosition.LeftCenter:
            x = margin;
            y = areaHeight / 2 - boxHeight / 2;
            if (shadowVisible && shadow.m_offset.m_iX < 0)
            {
                x -= shadow.m_offset.m_iX;
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.RightCenter:
            x = areaWidth - boxWidth - margin;
            y = areaHeight / 2 - boxHeight / 2;
            if (shadowVisible && 0 < shadow.m_offset.m_iX)
            {
                x -= shadow.m_offset.m_iX;
            }
            break;
        // Graph cases apply only to views that are not ViewXY; for a ViewXY, x and y stay 0 and
        // only the offsets are added. Elsewhere the box sits 4 inside the plot margins, and with
        // auto-sized margins it moves above the plot: margin 60 and box 40 give 64 - 48 = 16.
        case ElvaRo.WPF.Charting.LegendBoxPosition.GraphTopLeft:
            if (!(viewBase is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY))
            {
                x = viewBase.m_iMarginLeft + 4;
                y = viewBase.m_iMarginTop + 4;
                if (viewBase.m_bAutoSizeMargins)
                {
                    x -= 4;
                    y -= boxHeight + 8;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.GraphTopCenter:
            if (!(viewBase is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY))
            {
                x = viewBase.m_iMarginLeft + (areaWidth - viewBase.m_iMarginLeft - viewBase.m_iMarginRight) / 2 - boxWidth / 2;
                y = viewBase.m_iMarginTop + 4;
                if (viewBase.m_bAutoSizeMargins)
                {
                    y -= boxHeight + 8;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.GraphTopRight:
            if (!(viewBase is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY))
            {
                x = areaWidth - viewBase.m_iMarginRight - boxWidth - 4;
                y = viewBase.m_iMarginTop + 4;
                if (viewBase.m_bAutoSizeMargins)
                {
                    x += 4;
                    y -= boxHeight + 8;
                }
            }
            break;
        // With auto-sized margins, the left-margin case moves to x 4 from the chart edge.
        case ElvaRo.WPF.Charting.LegendBoxPosition.GraphLeftMarginCenter:
            if (!(viewBase is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY))
            {
                x = viewBase.m_iMarginLeft + 4;
                y = viewBase.m_iMarginTop + (areaHeight - viewBase.m_iMarginTop - viewBase.m_iMarginBottom) / 2 - boxHeight / 2;
                if (viewBase.m_bAutoSizeMargins)
                {
                    x = 4;
                }
            }
            break;
        // With auto-sized margins, the right-margin case lands at the margin start: area 800,
        // margin 120 and box 100 give 576, then 680.
        case ElvaRo.WPF.Charting.LegendBoxPosition.GraphRightMarginCenter:
            if (!(viewBase is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY))
            {
                x = areaWidth - viewBase.m_iMarginRight - boxWidth - 4;
                y = viewBase.m_iMarginTop + (areaHeight - viewBase.m_iMarginTop - viewBase.m_iMarginBottom) / 2 - boxHeight / 2;
                if (viewBase.m_bAutoSizeMargins)
                {
                    x += boxWidth + 4;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.GraphBottomLeft:
            if (!(viewBase is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY))
            {
                x = viewBase.m_iMarginLeft + 4;
                y = areaHeight - viewBase.m_iMarginBottom - boxHeight - 4;
                if (viewBase.m_bAutoSizeMargins)
                {
                    x -= 4;
                    y += boxHeight + 8;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.GraphBottomCenter:
            if (!(viewBase is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY))
            {
                x = viewBase.m_iMarginLeft + (areaWidth - viewBase.m_iMarginLeft - viewBase.m_iMarginRight) / 2 - boxWidth / 2;
                y = areaHeight - viewBase.m_iMarginBottom - boxHeight - 4;
                if (viewBase.m_bAutoSizeMargins)
                {
                    y += boxHeight + 8;
                }
            }
            break;
        case ElvaRo.WPF.Charting.LegendBoxPosition.GraphBottomRight:
            if (!(viewBase is ElvaRo.WPF.Charting.Views.ViewXY.ViewXY))
            {
                x = areaWidth - viewBase.m_iMarginRight - boxWidth - 4;
                y = areaHeight - viewBase.m_iMarginBottom - boxHeight - 4;
                if (viewBase.m_bAutoSizeMargins)
                {
                    x += 4;
                    y += boxHeight + 8;
                }
            }
            break;
        }
        // Offsets are added in every case, including positions not listed, which return just the
        // offsets.
        x += offsetX;
        y += offsetY;
        return new ElvaRo.WPF.Charting.PointInt(x, y);
    }

    /// <summary>
    /// Raises maxItemWidth to the width of one scale item and never lowers it. Horizontal layouts
    /// measure the scale along its length (dim1), vertical ones across its thickness (dim2); a
    /// hidden scale counts 0. Label widths come from rblly and units width from one measure call.
    /// </summary>
    internal static void rbllx(ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox, ElvaRo.WPF.Charting.Views.LegendBoxSurfaces scaleSettings, bool onlyIntensitySeries, int spacing, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, ref float maxItemWidth, object scaleItem, ElvaRo.WPF.Charting.ValueRangePalette palette, string unitsText, ref ElvaRo.RenderingDefinitions.RectangleRD titleSize)
    {
        int itemWidth = spacing;
        global::ElvaRo.RenderingDefinitions.SharedFont valueFont = legendBox.m_fontValueText;
        global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = legendBox.m_fontUnitsText;
        int scaleSize = 0;
        bool horizontal = legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.Horizontal || legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.HorizontalRowSpan;
        if (((object)scaleSettings) != null && scaleSettings.m_bVisible)
        {
            if (horizontal)
            {
                scaleSize = scaleSettings.m_iScaleSizeDim1;
            }
            else
            {
                scaleSize = scaleSettings.m_iScaleSizeDim2;
            }
        }
        int minLabelWidth = 0;
        int maxLabelWidth = 0;
        int widestLabel = 0;
        bool hasLabels = false;
        if (scaleSettings.m_bVisible)
        {
            hasLabels = rblly(measureText, scaleItem, palette, valueFont, ref minLabelWidth, ref maxLabelWidth, ref widestLabel);
        }
        string strText = unitsText;
        int unitsWidth = 0;
        if (((object)scaleSettings) != null && scaleSettings.m_bVisible && !string.IsNullOrEmpty(strText))
        {
            ElvaRo.RenderingDefinitions.RectangleRD unitsSize = measureText.Invoke(strText, unitsFont);
            unitsWidth = (int)unitsSize.Width;
            _ = unitsSize.Height;
        }
        // Title on top, horizontal: spacing, checkbox + spacing, title height, spacing + scale +
        // spacing, label halves + spacing, units, and a final spacing. With 4, 18, 16, 100, 20, 24
        // and 30 that gives 210.
        if (((object)scaleSettings) != null && scaleSettings.m_bVisible && scaleSettings.m_surfaceScaleTitlePosition == ElvaRo.WPF.Charting.SurfaceLegendBoxTitlePosition.Top)
        {
            if (horizontal)
            {
                if (legendBox.m_bShowCheckboxes)
                {
                    itemWidth += legendBox.m_iCheckBoxSize + spacing;
                }
                itemWidth += (int)titleSize.Height;
                itemWidth = itemWidth + spacing + scaleSize + spacing;
                if (hasLabels)
                {
                    itemWidth = itemWidth + minLabelWidth / 2 + maxLabelWidth / 2 + spacing;
                }
                itemWidth += unitsWidth;
            }
            else
            {
                // Vertical with title on top: checkbox, title height and spacing, the scale and
                // spacing, the wider of units or widest label plus spacing, and 2 more spacings
                // when categorized.
                if (legendBox.m_bShowCheckboxes)
                {
                    itemWidth += legendBox.m_iCheckBoxSize + spacing;
                }
                itemWidth = itemWidth + (int)titleSize.Height + spacing;
                itemWidth = itemWidth + scaleSize + spacing;
                if (hasLabels)
                {
                    itemWidth = ((unitsWidth >= widestLabel) ? (itemWidth + unitsWidth) : (itemWidth + widestLabel));
                    itemWidth += spacing;
                }
                if (legendBox.IsCategorized())
                {
                    itemWidth += spacing * 2;
                }
            }
            itemWidth += spacing;
        }
        else
        {
            // Title beside the scale, or scale hidden: horizontal layouts lead with the larger of
            // half the min label and the checkbox, plus spacing; vertical layouts add checkbox
            // plus spacing when shown.
            if (horizontal)
            {
                if (legendBox.m_bShowCheckboxes)
                {
                    itemWidth = ((!((float)(minLabelWidth / 2) < (float)legendBox.m_iCheckBoxSize)) ? (itemWidth + minLabelWidth / 2 + spacing) : (itemWidth + legendBox.m_iCheckBoxSize + spacing));
                }
                else
                {
                    itemWidth = itemWidth + minLabelWidth / 2 + spacing;
                }
            }
            else if (legendBox.m_bShowCheckboxes)
            {
                itemWidth += legendBox.m_iCheckBoxSize + spacing;
            }
            // A title narrower than the scale lets the scale and its labels or units set the
            // width.
            if ((float)titleSize.Width < scaleSize)
            {
                if (hasLabels)
                {
                    itemWidth += scaleSize;
                    itemWidth = ((!horizontal) ? ((!(widestLabel < (float)unitsWidth)) ? (itemWidth + widestLabel) : (itemWidth + unitsWidth)) : (itemWidth + maxLabelWidth / 2 + spacing + unitsWidth));
                }
                else
                {
                    itemWidth = ((!horizontal) ? ((!(scaleSize < (float)unitsWidth)) ? (itemWidth + scaleSize) : (itemWidth + unitsWidth)) : (itemWidth + scaleSize + spacing + unitsWidth));
                }
            }
            else if (0 < scaleSize)
            {
                // With a wider title and a non-zero scale, the item takes the wider of the title
                // and scale-plus-labels: vertical scale 20, widest 30 and title 60 give 4 + 20 +
                // 30 = 54, so 60 is used.
                if (hasLabels)
                {
                    int scaleWidth = scaleSize + spacing;
                    scaleWidth = ((!horizontal) ? (scaleWidth + ((widestLabel >= unitsWidth) ? widestLabel : unitsWidth)) : (scaleWidth + (maxLabelWidth / 2 + unitsWidth)));
                    itemWidth = ((!(scaleWidth < titleSize.Width)) ? (itemWidth + scaleWidth) : (itemWidth + (int)titleSize.Width));
                }
                else
                {
                    itemWidth = itemWidth + (titleSize.Width >= scaleSize ? ((int)titleSize.Width) : scaleSize);
                }
            }
            else
            {
                itemWidth = itemWidth + (int)titleSize.Width;
            }
            // Vertical boxes that hold non-intensity series also reserve icon width.
            if (!horizontal && legendBox.m_bShowIcons && !onlyIntensitySeries)
            {
                itemWidth += legendBox.m_iIconWidth + spacing;
            }
            itemWidth += spacing;
        }
        if (maxItemWidth < itemWidth)
        {
            maxItemWidth = itemWidth;
        }
    }

    /// <summary>
    /// Returns rbllz's result. When labels exist and the palette has steps, it measures the min
    /// label if shown, the last step's label if shown, and every shown step in between for the
    /// widest. Widths that are not measured keep the caller's values, and widestLabel only grows.
    /// </summary>
    internal static bool rblly(global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, object scaleItem, ElvaRo.WPF.Charting.ValueRangePalette palette, global::ElvaRo.RenderingDefinitions.SharedFont font, ref int minLabelWidth, ref int maxLabelWidth, ref int widestLabel)
    {
        bool hasLabels = rbllz(palette);
        if (hasLabels && ((object)palette) != null && 0 < palette.rblhg.Count)
        {
            int count = palette.rblhg.Count;
            if (palette.m_bShowMinValueLegendLabel)
            {
                minLabelWidth = (int)measureText.Invoke(rblma(scaleItem, palette, -1), font).Width;
            }
            if (palette.rblhg[count - 1].m_bShowLegendLabel)
            {
                maxLabelWidth = (int)measureText.Invoke(rblma(scaleItem, palette, count - 1), font).Width;
            }
            if (widestLabel < minLabelWidth)
            {
                widestLabel = minLabelWidth;
            }
            if (widestLabel < maxLabelWidth)
            {
                widestLabel = maxLabelWidth;
            }
            for (int i = 0; i < count - 1; i++)
            {
                if (palette.rblhg[i].m_bShowLegendLabel)
                {
                    int labelWidth = (int)measureText.Invoke(rblma(scaleItem, palette, i), font).Width;
                    if (widestLabel < labelWidth)
                    {
                        widestLabel = labelWidth;
                    }
                }
            }
        }
        return hasLabels;
    }

    /// <summary>
    /// True when the min-value label is shown or any step label is shown; a null palette gives
    /// false. Because of the final OR, the min-label flag alone gives true even with no steps.
    /// </summary>
    internal static bool rbllz(ElvaRo.WPF.Charting.ValueRangePalette palette)
    {
        bool result = false;
        if (((object)palette) != null)
        {
            int count = palette.rblhg.Count;
            result = (palette.m_bShowMinValueLegendLabel && 0 < count);
            for (int i = 0; i < count; i++)
            {
                if (palette.rblhg[i].m_bShowLegendLabel)
                {
                    result = true;
                    break;
                }
            }
            result |= palette.m_bShowMinValueLegendLabel;
        }
        return result;
    }

    /// <summary>
    /// Label text for a step, where -1 means the palette minimum and any other index means that
    /// step's maximum. The palette's own formatter is tried first. Otherwise, in order: null for a
    /// hidden min label, the step's custom text, Y-axis formatting for 3D surfaces, or formatting
    /// by the item's value type. Any exception in that part gives fallback text.
    /// </summary>
    internal static string rblma(object scaleItem, ElvaRo.WPF.Charting.ValueRangePalette palette, int step)
    {
        // This first lookup is outside the try block, so an out-of-range step throws to the
        // caller.
        string text = palette.rblhh((step < 0) ? palette.m_dMinValue : palette.rblhg[step].m_dMaxValue);
        if (!string.IsNullOrEmpty(text))
        {
            return text;
        }
        try
        {
            if (!palette.m_bShowMinValueLegendLabel && step < 0)
            {
                return null;
            }
            if (step >= 0)
            {
                // A non-null custom text is used as it is, even when empty.
                string customText = palette.rblhg[step].m_sCustomLegendLabelText;
                if (customText != null)
                {
                    return customText;
                }
            }
            double value = (step < 0) ? palette.m_dMinValue : palette.rblhg[step].m_dMaxValue;
            // 3D surface labels follow the Y axis's time and number formats.
            if (scaleItem is ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)
            {
                ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase surfaceSeries3DBase = scaleItem as ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase;
                ElvaRo.WPF.Charting.Axes.AxisBase axis = surfaceSeries3DBase.m_axisY;
                text = axis.FormatAxisValue(value, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, out bool _);
            }
            else
            {
                // Number is the default, with a format from tawgm; intensity series, intensity
                // layers and round items supply their own formats.
                ElvaRo.WPF.Charting.AxisValueType axisValueType = ElvaRo.WPF.Charting.AxisValueType.Number;
                string format = tawgm.rbqwg(42313);
                if (scaleItem is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase)
                {
                    ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase intensitySeriesBase = scaleItem as ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase;
                    axisValueType = intensitySeriesBase.m_valueType;
                    format = intensitySeriesBase.m_strLegendBoxValuesFormat;
                }
                else if (scaleItem is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = scaleItem as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                    axisValueType = intensityLayer.m_valueType;
                    format = intensityLayer.m_strLegendBoxValuesFormat;
                }
                else if (scaleItem is ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase)
                {
                    format = (scaleItem as ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase).m_strLegendBoxValuesFormat;
                }
                switch (axisValueType)
                {
                case ElvaRo.WPF.Charting.AxisValueType.Number:
                    text = value.ToString(format);
                    break;
                // Time values are seconds counted from DateTime ticks 0. Negative values get a
                // prefix from tawgm and are negated. 3661 with format "HH:mm:ss" gives "01:01:01",
                // and a format of one character or less uses the default DateTime text.
                case ElvaRo.WPF.Charting.AxisValueType.Time:
                case ElvaRo.WPF.Charting.AxisValueType.DateTime:
                    if (value < 0.0)
                    {
                        text = tawgm.rbqwg(42315);
                        value = 0.0 - value;
                    }
                    System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(value);
                    System.DateTime dateTime = new System.DateTime(timeSpan.Ticks);
                    if (1 < format.Length)
                    {
                        text += dateTime.ToString(format);
                    }
                    else
                    {
                        text += dateTime.ToString();
                    }
                    break;
                // Map coordinate types go through the axis helper as Y values.
                case ElvaRo.WPF.Charting.AxisValueType.MapCoordsDegrees:
                case ElvaRo.WPF.Charting.AxisValueType.MapCoordsDegNESW:
                case ElvaRo.WPF.Charting.AxisValueType.MapCoordsDegMinSecNESW:
                case ElvaRo.WPF.Charting.AxisValueType.MapCoordsDegPadMinSecNESW:
                    text = ElvaRo.WPF.Charting.Axes.AxisBase.FormatValueToMapCoordinate(value, format, ElvaRo.WPF.Charting.AxisDimension.Y, 1E-300, axisValueType);
                    break;
                }
            }
        }
        catch (System.Exception)
        {
            text = tawgm.rbqwg(42357);
        }
        return text;
    }

    /// <summary>
    /// Sizes and places a chart-level legend box from a grid the caller already measured. Sizing
    /// follows MeasureLegendBox, except that the auto and first-pass heights are 4 smaller than the
    /// content height used for scrolling: 2 rows of 20 with padding 6 give 48 against 52. Position
    /// depends on the chart's stored size, and a size change asks the view to update.
    /// </summary>
    internal static void rblmb(ElvaRo.WPF.Charting.LightningChart chart, ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox, int columnCount, int columnWidth, int rowCount, int rowHeight, out int x, out int y, out int width, out int height, int padding)
    {
        if (legendBox.m_interactionState == ElvaRo.WPF.Charting.UserInteractiveObject.InteractionState.Drag)
        {
            legendBox.SetPositionValue(ElvaRo.WPF.Charting.LegendBoxPosition.Manual);
        }
        else if (legendBox.m_bAllowMouseResize && legendBox.m_interactionState == ElvaRo.WPF.Charting.UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
        {
            legendBox.m_bAutoSize = false;
            legendBox.CreateScrollBars();
            if (legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.HorizontalRowSpan)
            {
                legendBox.m_layout = ElvaRo.WPF.Charting.LegendBoxLayout.Horizontal;
            }
            else if (legendBox.m_layout == ElvaRo.WPF.Charting.LegendBoxLayout.VerticalColumnSpan)
            {
                legendBox.m_layout = ElvaRo.WPF.Charting.LegendBoxLayout.Vertical;
            }
        }
        // Auto size marks both dimensions set, so a later switch to manual sizing starts from
        // them.
        if (legendBox.m_bAutoSize)
        {
            height = rowCount * rowHeight + 2 * padding - 4;
            width = columnCount * columnWidth + 2 * padding;
            legendBox.m_bHeightSet = true;
            legendBox.m_bWidthSet = true;
        }
        else
        {
            int currentHeight;
            if (!legendBox.m_bHeightSet)
            {
                currentHeight = (height = rowCount * rowHeight + 2 * padding - 4);
                legendBox.m_bHeightSet = true;
            }
            else
            {
                currentHeight = legendBox.m_iHeight;
            }
            int currentWidth;
            if (!legendBox.m_bWidthSet)
            {
                currentWidth = (width = columnCount * columnWidth + 2 * padding);
                legendBox.m_bWidthSet = true;
            }
            else
            {
                currentWidth = legendBox.m_iWidth;
            }
            // Scroll bars follow the same overflow rule as in MeasureLegendBox.
            int contentHeight = rowCount * rowHeight + 2 * padding;
            int contentWidth = columnCount * columnWidth + 2 * padding;
            int horizontalBarHeight;
            int verticalBarWidth;
            switch (legendBox.m_scrollBarVisibility)
            {
            case ElvaRo.WPF.Charting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                horizontalBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                verticalBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                break;
            case ElvaRo.WPF.Charting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                horizontalBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                verticalBarWidth = 0;
                break;
            case ElvaRo.WPF.Charting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                horizontalBarHeight = 0;
                verticalBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                break;
            case ElvaRo.WPF.Charting.Views.LegendBoxBase.LegendBoxScrollBarVisibility.None:
            default:
                horizontalBarHeight = 0;
                verticalBarWidth = 0;
                break;
            }
            if (contentHeight - 2 * legendBox.m_iBorderWidth > currentHeight - (2 * legendBox.m_iBorderWidth + horizontalBarHeight))
            {
                legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(contentHeight - 2 * legendBox.m_iBorderWidth - 1);
                legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(long)(currentHeight - (2 * legendBox.m_iBorderWidth + horizontalBarHeight));
            }
            else
            {
                legendBox.m_verticalScrollBar.m_dValue = 0.0;
                legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1.0;
            }
            if (contentWidth - 2 * legendBox.m_iBorderWidth > currentWidth - (2 * legendBox.m_iBorderWidth + verticalBarWidth))
            {
                legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(contentWidth - 2 * legendBox.m_iBorderWidth - 1);
                legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(long)(currentWidth - (2 * legendBox.m_iBorderWidth + verticalBarWidth));
            }
            else
            {
                legendBox.m_horizontalScrollBar.m_dValue = 0.0;
                legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1.0;
            }
            height = currentHeight;
            width = currentWidth;
        }
        legendBox.m_iHeight = height;
        legendBox.m_iWidth = width;
        // The chart's stored size is updated inside this branch, so only the first box to see a
        // new size takes it.
        if (chart.rbixl != chart.ActualHeight || chart.rbixk != chart.ActualWidth)
        {
            if (legendBox.m_bDraggedByUser)
            {
                x = legendBox.m_iPositionX;
                y = legendBox.m_iPositionY;
            }
            else
            {
                ElvaRo.WPF.Charting.Views.ViewBase viewBase = legendBox.m_Parent as ElvaRo.WPF.Charting.Views.ViewBase;
                // With auto-sized margins the view gets the box size plus 8 each way before the
                // box is anchored.
                if (viewBase.m_bAutoSizeMargins)
                {
                    int marginWidth = width + 8;
                    int marginHeight = height + 8;
                    viewBase.AssignNewTopMargin(marginWidth, marginHeight, legendBox);
                }
                ElvaRo.WPF.Charting.PointInt position = rbllw(legendBox.m_position, legendBox.m_Parent as ElvaRo.WPF.Charting.Views.ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, width, height, chart.rbixd, chart.rbixc);
                x = position.X;
                y = position.Y;
            }
            chart.rbixl = chart.ActualHeight;
            chart.rbixk = chart.ActualWidth;
        }
        else if (legendBox.m_bDraggedByUser)
        {
            // While dragging, the box follows start plus offset and the chart's rbixa counter goes
            // up; the final spot is kept in m_offset.
            if (legendBox.m_interactionState == ElvaRo.WPF.Charting.UserInteractiveObject.InteractionState.Drag)
            {
                ElvaRo.WPF.Charting.PointInt dragPosition = new ElvaRo.WPF.Charting.PointInt(legendBox.m_itemDragStartX + legendBox.m_itemDragOffsetX, legendBox.m_itemDragStartY + legendBox.m_itemDragOffsetY);
                if (legendBox.m_interactionState == ElvaRo.WPF.Charting.UserInteractiveObject.InteractionState.Drag)
                {
                    chart.rbixa++;
                }
                x = dragPosition.X;
                y = dragPosition.Y;
            }
            else
            {
                x = legendBox.m_iPositionX;
                y = legendBox.m_iPositionY;
            }
            legendBox.m_offset.X = x;
            legendBox.m_offset.Y = y;
        }
        else
        {
            ElvaRo.WPF.Charting.Views.ViewBase viewBase = legendBox.m_Parent as ElvaRo.WPF.Charting.Views.ViewBase;
            if (viewBase.m_bAutoSizeMargins)
            {
                int marginWidth = width + 8;
                int marginHeight = height + 8;
                viewBase.AssignNewTopMargin(marginWidth, marginHeight, legendBox);
            }
            ElvaRo.WPF.Charting.PointInt position = rbllw(legendBox.m_position, legendBox.m_Parent as ElvaRo.WPF.Charting.Views.ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, width, height, chart.rbixd, chart.rbixc);
            x = position.X;
            y = position.Y;
        }
        legendBox.m_iPositionX = x;
        legendBox.m_iPositionY = y;
        // A size change asks the box for a view update and records the new size, so the request is
        // made only on a real change.
        if (width != legendBox.m_iPreviousLegendBoxWidth || height != legendBox.m_iPreviousLegendBoxHeight)
        {
            legendBox.RequestViewUpdate();
            legendBox.m_iPreviousLegendBoxWidth = width;
            legendBox.m_iPreviousLegendBoxHeight = height;
        }
    }

    /// <summary>
    /// Returns true for a series of this box that is shown and assigned to this axis; the caller
    /// then breaks, so each axis adds one item at most. The axis title is measured in the category
    /// font and can widen the category width.
    /// </summary>
    private static bool CountYAxisItem(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series, ElvaRo.WPF.Charting.Axes.AxisY yAxis, int axisIndex, ref MeasureState state)
    {
        if (series.m_iAssignYAxisIndex == axisIndex && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == state.LegendBoxIndex)
        {
            ElvaRo.RenderingDefinitions.RectangleRD titleSize = state.MeasureText.Invoke(yAxis.m_title.m_strTitleText, state.CategoryFont);
            int itemCount = state.ItemCount;
            state.ItemCount = itemCount + 1;
            if (titleSize.Width > state.MaxCategoryWidth)
            {
                state.MaxCategoryWidth = (int)titleSize.Width;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds one header height when a matching series differs in type from the last matching one,
    /// then remembers its type.
    /// </summary>
    private static void CountSeriesType(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series, ref System.Type lastType, ref MeasureState state, ref SeriesTypeHeight typeHeight)
    {
        if (series.GetType() != lastType && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == state.LegendBoxIndex)
        {
            typeHeight.Height += state.ItemHeight;
            lastType = series.GetType();
        }
    }

    /// <summary>
    /// Like CountYAxisItem but counts headers in axisCount and checks only axis index and
    /// visibility, not the box index.
    /// </summary>
    private static bool CountYAxisCategory(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series, ElvaRo.WPF.Charting.Axes.AxisY yAxis, int axisIndex, ref MeasureState state, ref AxisCategoryCount axisCount)
    {
        if (series.m_iAssignYAxisIndex == axisIndex && series.m_bShowInLegendBox)
        {
            ElvaRo.RenderingDefinitions.RectangleRD titleSize = state.MeasureText.Invoke(yAxis.m_title.m_strTitleText, state.CategoryFont);
            int count = axisCount.Count;
            axisCount.Count = count + 1;
            if (titleSize.Width > state.MaxCategoryWidth)
            {
                state.MaxCategoryWidth = (int)titleSize.Width;
            }
            return true;
        }
        return false;
    }
}
