/*
 * Builds the legend-box parts of the chart control. It lays out a series' title lines as batched
 * text items and records the rectangle they cover. It also generates preview primitives, either
 * grid lines or dot clouds, that show a surface's wireframe style in spectrum or palette colors.
 * Each primitive builder walks a grid of wfStepX by wfStepY cells over a left/bottom/width/height
 * area and picks a color for every line, segment or dot. The result is emitted as DrawData through
 * the lmtlq helpers when useCopy is set, or through the m_rd factory otherwise. Spectrum variants
 * split the area into equal bands, one per adjacent pair of entries in ColorSpectrumArray, and
 * blend inside each band by a percentage; paletted variants blend between two neighbouring palette
 * steps chosen by seriesId.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Lays out the title lines of a legend box item and sets its inner box rectangle.
        /// </summary>
        /// <param name="legendBox">Legend box.</param>
        /// <param name="legendBoxXLeft">left.</param>
        /// <param name="legendBoxYTop">top.</param>
        /// <param name="series">Legend series item.</param>
        /// <param name="nameTextItemList">Name text item list.</param>
        /// <param name="markerList">Marker list.</param>
        /// <param name="isSurface">is Surface item?</param>
        private void LayoutLegendTitleLines(LegendBoxBase legendBox, int legendBoxXLeft, int legendBoxYTop, ILegendBoxItem series, List<gtayc> nameTextItemList, List<BatchTextDrawItem> markerList, bool isSurface)
        {
            // Gathers what the layout needs up front: the title text, its font, the offset of the
            // title from the legend box corner, and the intensity-scale settings whose title
            // position selects one of the two layouts below.
            var title = series.Title;
            var titleFont = legendBox.nvjip;
            var surfaceMargin = legendBox.natnk.TitleOffset;
            var surfaceScales = legendBox.GetLegendBoxIntensityScales();
            // Splitting a non-null title on '\n' always yields at least one entry, one per title
            // line, so index 0 is valid even for a title without line breaks or an empty title.
            var titleStrings = title.m_strTitleText.Split('\n');
            _ = this.lmtgu.Invoke(titleStrings[0], titleFont).Height;
            // Because && binds tighter than ||, the highlight color nvjhm is chosen in two cases:
            // when the series is hovered (IdleOver) while mouse-over highlighting is on, or
            // whenever the series is flagged as highlighted. Otherwise the series' own color is
            // used if m_bUseSeriesTitlesColors is set, with nvjhp handed to GetSeriesColor as its
            // second argument; if that flag is off, nvjhp is used directly.
            var fontColor =
                series.InteractionState == UserInteractiveObject.InteractionState.IdleOver &&
                legendBox.m_bHighlightSeriesWhenMouseOverTitle ||
                series.IsHighlighted
                ? legendBox.nvjhm
                : legendBox.m_bUseSeriesTitlesColors ? GetSeriesColor(series, legendBox.nvjhp) : legendBox.nvjhp;

            // Both layouts start at the legend box corner shifted by the title offset. left is not
            // changed anywhere in the method, while top moves as lines are placed.
            int top = legendBoxYTop + surfaceMargin.Y;
            int left = legendBoxXLeft + surfaceMargin.X;
            // maxTextWidth and max_text_height become the size of the rectangle handed to whdeu at
            // the end. What each one sums or maximises differs between the two layouts.
            int maxTextWidth = 0;

            //Calculating area for scales
            int max_text_height = 0;

            //Titles are on the Top of the Scales
            if (surfaceScales.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                // Stacked layout: lines go downward from the starting top at the same left edge,
                // each advancing top by its rectangle height plus 2.
                for (int i = 0; i < titleStrings.Length; i++)
                {
                    string text = titleStrings[i];
                    var titleItemSize = this.lmtgu.Invoke(text, titleFont);
                    // The rectangle starts at the measured text size and is passed to ibiqq by
                    // reference. When ibiqq returns false, the line gets no text item, no draw
                    // item, and does not advance top.
                    var titleItemRect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, titleItemSize.Width, titleItemSize.Height);
                    if (ibiqq(legendBox, ref titleItemRect, isSurface))
                    {
                        // A rectangle narrower than the measured text means the line was clipped,
                        // so the text is shortened to the rectangle's width before it is queued.
                        if (titleItemRect.Width < titleItemSize.Width)
                        {
                            this.TruncateTextToFit(ref text, titleFont, this.lmtgu, ref titleItemRect, left);
                        }
                        // The text item starts with an empty rectangle. Its vfljj field is passed
                        // by reference into the draw item below, so both refer to the same
                        // storage; IntersectsAnyTextItem later reads that field. Taking a ref to a
                        // field through the list indexer only compiles because gtayc is a class,
                        // so the reference points into the object held in the list.
                        nameTextItemList.Add(new gtayc(text, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));

                        // Queues the line as batched text at (left, top) with rotation 0 and
                        // Far/Far alignment, in the color chosen above.
                        markerList.Add(new BatchTextDrawItem(
                            surfaceScales, null, text,
                            new ElvaRo.RenderingDefinitions.PointFloat(left, top),
                            titleFont, fontColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0,
                            ref nameTextItemList[i].vfljj));

                        // Example: two kept lines with 14-high rectangles advance top by 16 each,
                        // so the stack ends up 32 tall.
                        int nextTop = (int)(titleItemRect.Height + 2);
                        top += nextTop;
                        // Tracks the widest kept line, measured after any clipping, as the width
                        // of the whole title block.
                        if (maxTextWidth < (int)titleItemRect.Width)
                        {
                            maxTextWidth = (int)titleItemRect.Width;
                        }
                    }
                }
                // The stack height is how far top travelled. top is then reset so the recorded
                // rectangle starts at the first line rather than below the last one.
                max_text_height = top - (legendBoxYTop + surfaceMargin.Y);
                top = legendBoxYTop + surfaceMargin.Y;
            }
            //Titles are on the side of scales
            else
            {
                // Side layout: each line is drawn rotated by 90 and placed at a larger x than the
                // previous one. Surface items start 5 further in.
                int addToLeft = isSurface ? 5 : 0;//5 is arbitrary value
                // Unlike the stacked layout, lines here are not checked with ibiqq or truncated,
                // so every title line gets a text item and a draw item.
                for (int i = 0; i < titleStrings.Length; i++)
                {
                    string text = titleStrings[i];
                    nameTextItemList.Add(new gtayc(text, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));

                    // Rotation 90 with Far/Near alignment. The draw point moves along x by
                    // addToLeft, while top is the same for every line.
                    markerList.Add(new BatchTextDrawItem(
                        surfaceScales, null, text,
                        new ElvaRo.RenderingDefinitions.PointFloat(left + addToLeft, top),
                        titleFont, fontColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Near, 90,
                        ref nameTextItemList[i].vfljj));
                    // Measured after queueing. For a rotated line, the measured height becomes its
                    // horizontal extent and the width its vertical extent, which is why the two
                    // are swapped in the sums below.
                    ElvaRo.RenderingDefinitions.RectangleRD titleStringSize = this.lmtgu.Invoke(text, titleFont);

                    addToLeft += (int)titleStringSize.Height;
                    maxTextWidth += (int)titleStringSize.Height;
                    int width = (int)titleStringSize.Width;
                    if (max_text_height < width)
                    {
                        max_text_height = width;
                    }

                }
                // The block is recorded as lying above the starting point: top moves to a smaller
                // y by the length of the longest line.
                top = top - max_text_height;
            }

            // Hands the title block rectangle to the series through whdeu. Its position and size
            // depend on which layout ran.
            series.whdeu(new ElvaRo.RenderingDefinitions.RectangleRD(left, top, maxTextWidth, max_text_height));
        }

        /// <summary>
        /// Returns true at the first text rectangle that overlaps the given box, and false when the
        /// list is empty or nothing overlaps. The rectangles checked are the vfljj fields that
        /// LayoutLegendTitleLines links to its draw items.
        /// </summary>
        private bool IntersectsAnyTextItem(List<gtayc> textItems, ElvaRo.RenderingDefinitions.RectangleRD innerBoxRect)
        {
            foreach (gtayc i in textItems)
            {
                if (i.vfljj.IntersectsWith(innerBoxRect))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Creates the base wireframe in spectrum colors with combination of line primitives, one per Y row and one per grid unit in Y direction.
        /// </summary>
        /// <param name="left">X of the left side.</param>
        /// <param name="bottom">Y of the bottom.</param>
        /// <param name="width">Width of the area.</param>
        /// <param name="height">Depth of the area.</param>
        /// <param name="wfStepX">Grid density X.</param>
        /// <param name="wfStepY">Grid density Y.</param>
        /// <param name="type">Wireframe type.</param>
        /// <param name="line">Line style.</param>
        /// <param name="useCopy">use DX copy?</param>
        /// <returns>List of grid line primtives.</returns>
        private List<DrawData> CreateSpectrumWireframeRows(float left, float bottom, float width, float height, float wfStepX, float wfStepY, SurfaceWireframeType3D type, LineStyle line, bool useCopy = false)
        {
            var primitives = new List<DrawData>();
            ElvaRo.RenderingDefinitions.ColorRD color1 = ElvaRo.RenderingDefinitions.ColorRD.Red;
            ElvaRo.RenderingDefinitions.ColorRD color2 = ElvaRo.RenderingDefinitions.ColorRD.Violet;

            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2];

            // The height is split into colorCount equal bands along Y, one for each adjacent pair
            // of ColorSpectrumArray entries. yy marks the lower edge of the current band and alpha
            // is its index.
            int colorCount = ColorSpectrumArray.Length - 1;
            float step = height / colorCount;
            float yy = bottom;
            int alpha = 0;

            // First pass: one full-width horizontal line per wfStepY row, colored by where the row
            // falls inside its band.
            for (float z = bottom; z < bottom + height; z += wfStepY)
            {

                // The band advances at most once per row, as soon as the row passes the band's
                // upper edge. Example: with four colors, height 60 and wfStepY 5, step is 20. At z
                // = bottom + 25, yy moves to bottom + 20, alpha becomes 1 and val = 5 / 20 * 100 =
                // 25.
                if ((yy + step) < z)
                {
                    yy += step;
                    alpha++;
                }
                // val is the row's position inside the current band as a percentage. It is passed
                // to CalculateGradient together with the next spectrum color.
                double val = (z - yy) / step * 100;

                color1 = ColorSpectrumArray[alpha];
                color2 = ColorSpectrumArray[alpha + 1];

                points[0] = new ElvaRo.RenderingDefinitions.PointFloat(left, z);
                points[1] = new ElvaRo.RenderingDefinitions.PointFloat(left + width, z);

                // With useCopy, a temporary LineStyle copies the pattern, width, pattern scale,
                // antialiasing and natjn of line but takes the blended color, so line itself is
                // left unchanged. The temporary style is disposed right after dyckn returns.
                if (useCopy)
                {
                    LineStyle line2 = new LineStyle(null);
                    line2.natja = color1.CalculateGradient(color2, val);
                    line2.m_enumAntiAliasing = line.m_enumAntiAliasing;
                    line2.natjn = line.natjn;
                    line2.m_enumPattern = line.m_enumPattern;
                    line2.m_dWidth = line.m_dWidth;
                    line2.m_iPatternScale = line.m_iPatternScale;
                    primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                    line2.Dispose();
                }
                else
                {
                    // Without useCopy, the same attributes go straight into MakeLineDrawData. The
                    // pattern is converted to a dash style and the blended color is passed as
                    // ARGB.
                    primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                  ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                  (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, color1.CalculateGradient(color2, val).ToArgb(),
                  line.natjn, true, false, true));
                }
            }

            // Second pass: for every column, vertical segments one grid unit long, each colored by
            // the band its lower end falls in. Band tracking restarts at the bottom for every
            // column.
            for (float x = left; x < left + width; x += wfStepX)
            {
                yy = bottom;
                alpha = 0;
                for (float z = bottom; z < bottom + height; z += wfStepY)
                {
                    // The last segment is pulled back so it ends exactly at bottom + height; after
                    // the increment z reaches that edge and the loop ends. Example: bottom 0,
                    // height 25 and wfStepY 10 give segments 0–10, 10–20 and 15–25.
                    if (bottom + height < z + wfStepY) { z = bottom + height - wfStepY; }
                    if ((yy + step) < z)
                    {
                        yy += step;
                        alpha++;
                    }
                    double val = (z - yy) / step * 100;

                    color1 = ColorSpectrumArray[alpha];
                    color2 = ColorSpectrumArray[alpha + 1];

                    points[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, z);
                    points[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, z + wfStepY);

                    if (useCopy)
                    {
                        LineStyle line2 = new LineStyle(null);
                        line2.natja = color1.CalculateGradient(color2, val);
                        line2.m_enumAntiAliasing = line.m_enumAntiAliasing;
                        line2.natjn = line.natjn;
                        line2.m_enumPattern = line.m_enumPattern;
                        line2.m_dWidth = line.m_dWidth;
                        line2.m_iPatternScale = line.m_iPatternScale;
                        primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                        line2.Dispose();
                    }
                    else
                    {
                        primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                          ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                          (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, color1.CalculateGradient(color2, val).ToArgb(),
                          line.natjn, true, false, true));
                    }
                }
            }
            return primitives;
        }
        /// <summary>
        /// Creates the base dots in paletted colors, one dot at each grid unit.
        /// </summary>
        /// <param name="vertical">The dots are drawn column by column.</param>
        /// <param name="left">X of the left side.</param>
        /// <param name="bottom">Y of the bottom.</param>
        /// <param name="wfStepX">Grid density X.</param>
        /// <param name="wfStepY">Grid density Y.</param>
        /// <param name="width">Width of the area.</param>
        /// <param name="height">Depth of the area.</param>
        /// <param name="type">Wireframe type.</param>
        /// <param name="originalColor">Color used when the type is Dots.</param>
        /// <param name="values">List of paletted steps.</param>
        /// <param name="seriesId">Series Id for Y Grid information.</param>
        /// <param name="colorChange">If the type is paletted dots, the color changes from row to row between the palette colors.</param>
        /// <param name="bottomUp">Rows are drawn from the bottom upwards.</param>
        /// <param name="useCopy">Draw with DX copy?</param>
        /// <returns>Primitive List</returns>
        private List<DrawData> CreatePalettedDots(bool vertical, float left, float bottom, float wfStepX, float wfStepY, float width, float height,
            SurfaceWireframeType3D type, ElvaRo.RenderingDefinitions.ColorRD originalColor, List<PaletteStep> values,
            int seriesId, bool colorChange, bool bottomUp, bool useCopy = false)
        {
            List<DrawData> primitives = new List<DrawData>();
            ElvaRo.RenderingDefinitions.ColorRD color1;
            // color1 is the palette step at seriesId, or a fixed fallback color when the list is
            // too short.
            if (values.Count > seriesId)
                color1 = new ElvaRo.RenderingDefinitions.ColorRD(values[seriesId].m_colorRD.Color);
            else
                color1 = new ElvaRo.RenderingDefinitions.ColorRD(255, 255, 0, 0);
            // color2 is the step just below seriesId. For seriesId 0 it is color1 itself, so both
            // ends of the blend are the same color.
            ElvaRo.RenderingDefinitions.ColorRD color2 =
                (1 <= seriesId) ?
                    (new ElvaRo.RenderingDefinitions.ColorRD(values[seriesId - 1].m_colorRD.Color)) :
                    color1;

            // dx and dy count grid cells plus one, truncated. count sizes the point and color
            // arrays as their product, with each factor at least 1. Example: width 100, height 50
            // and both steps 10 give dx 11, dy 6 and room for 66 dots; the loops below fill the
            // arrays from index 0 through n.
            float dx = (int)(width / wfStepX + 1);
            float dy = (int)(height / wfStepY + 1);
            int count = (int)(Math.Max(1, dx) * Math.Max(1, dy));

            // Only the two paletted dot types blend between rows or columns. Every other type
            // forces colorChange off and keeps one color for all dots.
            switch (type)
            {
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    break;
                default:
                    colorChange = false;
                    break;
            }

            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[count];
            ElvaRo.RenderingDefinitions.ColorRD[] colors = new ElvaRo.RenderingDefinitions.ColorRD[count];
            var currentColor = color1;
            // Plain Dots use the caller's originalColor. Other types start from color1, which
            // stays in use whenever colorChange is off.
            if (type == SurfaceWireframeType3D.Dots)
            {
                currentColor = originalColor;
            }
            double ir = 0;
            int n = 0;
            if (vertical)
            {
                // Column layout runs from x = width down to 0 inclusive, so columns are visited
                // right to left. When colorChange is set, each column gets one color.
                for (float x = width; 0 <= x; x -= wfStepX)
                {
                    if (colorChange)
                    {
                        // The blend position is the column index over the column count. Example:
                        // with dx 11, the fourth column (ir 3) gets val of about 27.3, blending
                        // color2 with color1.
                        double val = 100 * ir / dx;
                        currentColor = color2.CalculateGradient(color1, val);
                        ir++;
                    }
                    for (float z = 0; z < height; z += wfStepY)
                    {
                        colors[n] = currentColor;
                        // Each dot is placed at the centre of its grid cell, half a step in from
                        // the cell corner on both axes.
                        points[n++] = new ElvaRo.RenderingDefinitions.PointFloat(left + x + wfStepX / 2, bottom + z + wfStepY / 2);
                    }
                }
            }
            else if (bottomUp)
            {
                // Row layout from the bottom upward, with one color per row when colorChange is
                // set and dots placed left to right within each row.
                for (float z = 0; z < height; z += wfStepY)
                {
                    if (colorChange)
                    {
                        // Rows are counted against dy, so the blend advances by 100 / dy per row.
                        // Example: with dy 6 the third row gets val of about 33.3.
                        double val = 100 * ir / dy;
                        currentColor = color2.CalculateGradient(color1, val);
                        ir++;
                    }
                    for (float x = 0; x < width; x += wfStepX)
                    {
                        colors[n] = currentColor;
                        points[n++] = new ElvaRo.RenderingDefinitions.PointFloat(left + x + wfStepX / 2, bottom + z + wfStepY / 2);
                    }
                }
            }

            else
            {
                // The default layout walks rows from the top (z = height) downward. It stops once
                // the row centre, z minus half a step, would no longer lie above bottom.
                for (float z = height; 0 < z - wfStepY / 2; z -= wfStepY)
                {
                    if (colorChange)
                    {
                        double val = 100 * ir / dy;
                        currentColor = color2.CalculateGradient(color1, val);
                        ir++;
                    }
                    for (float x = 0; x < width; x += wfStepX)
                    {
                        colors[n] = currentColor;
                        points[n++] = new ElvaRo.RenderingDefinitions.PointFloat(left + x + wfStepX / 2, bottom + z - wfStepY / 2);
                    }
                }
            }
            // All dots go into a single point primitive with one color per dot. It is built by
            // dyclw when useCopy is set and by MakePointDrawData otherwise.
            if (useCopy)
            {
                primitives.Add(this.lmtlq.dyclw(points, colors));
            }
            else
            {
                primitives.Add(this.m_rd.MakePointDrawData(points, colors));
            }
            return primitives;
        }
        /// <summary>
        /// Creates the base gradient in spectrum colors with dot primitives, one per grid unit.
        /// </summary>
        /// <param name="vertical">The wf gradient drawn vertically</param>
        /// <param name="left">X of the left side.</param>
        /// <param name="bottom">Y of the bottom.</param>
        /// <param name="width">Width of the area.</param>
        /// <param name="height">Depth of the area.</param>
        /// <param name="wfStepX">Grid density X.</param>
        /// <param name="wfStepY">Grid density Y.</param>
        /// <param name="useCopy">use DX copy?</param>
        /// <returns>List of primitives.</returns>
        private List<DrawData> CreateSpectrumDots(bool vertical, float left, float bottom, float width, float height, float wfStepX, float wfStepY, bool useCopy = false)
        {
            List<DrawData> primitives = new List<DrawData>();
            ElvaRo.RenderingDefinitions.ColorRD color1 = ElvaRo.RenderingDefinitions.ColorRD.Red;
            ElvaRo.RenderingDefinitions.ColorRD color2 = ElvaRo.RenderingDefinitions.ColorRD.Violet;

            // Array sizing follows the same rule as CreatePalettedDots: truncated cells plus one
            // on each axis, each factor at least 1.
            float dx = (int)(width / wfStepX + 1);
            float dy = (int)(height / wfStepY + 1);
            int count = (int)(Math.Max(1, dx) * Math.Max(1, dy));
            ElvaRo.RenderingDefinitions.PointFloat[] positions = new ElvaRo.RenderingDefinitions.PointFloat[count];
            ElvaRo.RenderingDefinitions.ColorRD[] colors = new ElvaRo.RenderingDefinitions.ColorRD[count];

            int n = 0;
            int colorCount = ColorSpectrumArray.Length - 1;
            // Vertical: the spectrum runs along Y, so every column repeats the same sequence of
            // colors. Band tracking restarts for each column.
            if (vertical)
            {
                // Bands are height / colorCount tall, and xx tracks the lower edge, in Y, of the
                // current band.
                float step = height / (colorCount);
                for (float x = 0; x < width; x += wfStepX)
                {
                    float xx = 0;
                    int alpha = 0;
                    // The loop stops half a step short of height, so no dot centre (z + wfStepY /
                    // 2) lands at or past the top edge.
                    for (float z = 0; z < height - wfStepY / 2; z += wfStepY)
                    {
                        // The band advances at most once per dot, as soon as z passes the current
                        // band's upper edge.
                        if ((xx + step) < z)
                        {
                            xx += step;
                            alpha++;
                        }
                        double val = (z - xx) / step * 100;

                        color1 = ColorSpectrumArray[alpha];
                        color2 = ColorSpectrumArray[alpha + 1];
                        colors[n] = color1.CalculateGradient(color2, val);
                        positions[n++] = new ElvaRo.RenderingDefinitions.PointFloat(left + x + wfStepX / 2, bottom + z + wfStepY / 2);
                    }
                }
            }
            else
            {
                // Horizontal: the spectrum runs along X with bands width / colorCount wide. Rows
                // are walked from the top down, as in the default layout of CreatePalettedDots,
                // and zz tracks the left edge of the current band.
                float step = width / (colorCount);
                for (float z = height; 0 < z - wfStepY / 2; z -= wfStepY)
                {
                    float zz = 0;
                    int alpha = 0;
                    for (float x = 0; x < width; x += wfStepX)
                    {
                        if ((zz + step) < x)
                        {
                            zz += step;
                            alpha++;
                        }
                        // Example: with four colors and width 90, bands are 30 wide. With wfStepX
                        // 10, a dot at x = 40 moves zz to 30 and alpha to 1, giving val of about
                        // 33.3.
                        double val = (x - zz) / step * 100;

                        color1 = ColorSpectrumArray[alpha];
                        color2 = ColorSpectrumArray[alpha + 1];
                        colors[n] = color1.CalculateGradient(color2, val);
                        positions[n++] = new ElvaRo.RenderingDefinitions.PointFloat(left + x + wfStepX / 2, bottom + z - wfStepY / 2);
                    }
                }
            }

            // The whole gradient becomes one point primitive with per-dot colors, through dyclw or
            // MakePointDrawData depending on useCopy.
            if (useCopy)
            {
                primitives.Add(this.lmtlq.dyclw(positions, colors));
            }
            else
            {
                primitives.Add(this.m_rd.MakePointDrawData(positions, colors));
            }
            return primitives;
        }
        /// <summary>
        /// Creates the base wireframe paletted by Y, drawn downwards from the bottom line, with combination of line primitives for each grid unit.
        /// </summary>
        /// <param name="left">X of the left side.</param>
        /// <param name="bottom">Y of the bottom.</param>
        /// <param name="width">Width of the area.</param>
        /// <param name="height">Depth of the area.</param>
        /// <param name="wfStepX">Grid density X.</param>
        /// <param name="wfStepY">Grid density Y.</param>
        /// <param name="type">Wireframe type.</param>
        /// <param name="values">List of paletted steps.</param>
        /// <param name="seriesId">SeriesID used for reference for the Y data.</param>
        /// <param name="line">Line to be painted.</param>
        /// <param name="gridRowsWire">Paint each grid unit with interpolated colors.</param>
        /// <param name="reverseColors">Reverse Colors, used for Wireframe wire paletted by Y.</param>
        /// <param name="useCopy">Use Directx Copy?</param>
        /// <returns>List of primitives</returns>
        private List<DrawData> CreatePalettedWireframeDownward(float left, float bottom, float width, float height, float wfStepX, float wfStepY,
            SurfaceWireframeType3D type, List<PaletteStep> values, int seriesId, LineStyle line, bool gridRowsWire, bool reverseColors, bool useCopy = false)
        {
            List<DrawData> primitives = new List<DrawData>();
            // color1 is the palette step at seriesId, with a red fallback when the list is too
            // short. color2 is the step below it, or color1 for seriesId 0.
            ElvaRo.RenderingDefinitions.ColorRD color1 = values.Count <= seriesId ? ElvaRo.RenderingDefinitions.ColorRD.Red : values[seriesId].m_colorRD;
            ElvaRo.RenderingDefinitions.ColorRD color2 = 1 <= seriesId ? values[seriesId - 1].m_colorRD : color1;
            // alpha counts grid units and Steps is the number of units along Y. val = 100 * alpha
            // / Steps therefore starts at 0 and rises by 100 / Steps per unit.
            double alpha = 0;
            double Steps = height / wfStepY;

            // Plain Wireframe turns off per-unit coloring, so every line below is drawn with
            // line's own color and style.
            if (type == SurfaceWireframeType3D.Wireframe)
            {
                gridRowsWire = false;
                color1 = line.natja;
            }
            else if (type == SurfaceWireframeType3D.WireframePalettedByY || type == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // For the paletted wireframe types, line is given color1, which the single-color
                // branches below then draw with.
                line.natja = color1;
                // reverseColors swaps the two ends of the gradient, so the blend starts from the
                // other palette step.
                if (reverseColors)
                {
                    ElvaRo.RenderingDefinitions.ColorRD colori = color1;
                    color1 = color2; color2 = colori;
                }
            }

            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2];

            // Shifts the starting line by one toward smaller y. All lines below run from this
            // bottom toward bottom - height.
            bottom--;
            // stepsi keeps the caller's wfStepY, because the column loop may shrink wfStepY to
            // height and the row pass must use the original step.
            float stepsi = wfStepY;
            for (float x = left; x < left + width; x += wfStepX)
            {
                if (gridRowsWire)
                {
                    alpha = 0;
                    // A step taller than the area is cut to the area's height, which leaves one
                    // segment per column.
                    if (height < wfStepY) { wfStepY = height; }
                    bool flag = true;
                    // Segments run from z to z - wfStepY, one grid unit each. flag ends the loop
                    // right after the clamped last segment.
                    for (float z = bottom; bottom - height < z & flag; z -= wfStepY)
                    {
                        // The last segment is moved so it ends exactly at bottom - height,
                        // overlapping the one before. Example: height 25 and wfStepY 10 give Steps
                        // 2.5 and segments starting at bottom, bottom - 10 and bottom - 15, with
                        // val 0, 40 and 80.
                        if (z - wfStepY < bottom - height)
                        {
                            z = bottom - height + wfStepY;
                            flag = false;
                        }
                        double val = 100 * alpha / Steps;
                        points[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, z);
                        points[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, z - wfStepY);

                        if (useCopy)
                        {
                            LineStyle line2 = new LineStyle(null);
                            line2.natja = color2.CalculateGradient(color1, val);
                            line2.m_enumAntiAliasing = line.m_enumAntiAliasing;
                            line2.natjn = line.natjn;
                            line2.m_enumPattern = line.m_enumPattern;
                            line2.m_dWidth = line.m_dWidth;
                            line2.m_iPatternScale = line.m_iPatternScale;
                            primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                            line2.Dispose();
                        }
                        else
                        {
                            primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                              ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                              (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, color2.CalculateGradient(color1, val).ToArgb(),
                              line.natjn, true, false, true));
                        }
                        alpha++;
                    }
                }
                else
                {
                    // Without per-unit coloring, each column is a single full-height line in
                    // line's color.
                    points[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, bottom);
                    points[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, bottom - height);

                    if (useCopy)
                    {
                        primitives.Add(this.lmtlq.dyckn(points, true, line, false));
                    }
                    else
                    {
                        primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                             ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                             (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, line.natja.ToArgb(),
                             line.natjn, true, false, true));
                    }
                }
            }

            // Second pass: one full-width line per row from bottom toward bottom - height. alpha
            // restarts at 0 so the row colors follow the same 0-to-100 progression as the column
            // segments.
            alpha = 0;
            wfStepY = stepsi;
            for (float z = bottom; bottom - height < z; z -= wfStepY)
            {
                points[0] = new ElvaRo.RenderingDefinitions.PointFloat(left, z);
                points[1] = new ElvaRo.RenderingDefinitions.PointFloat(left + width, z);
                if (useCopy)
                {
                    LineStyle line2 = new LineStyle(null);
                    line2.m_enumAntiAliasing = line.m_enumAntiAliasing;
                    line2.natjn = line.natjn;
                    line2.m_enumPattern = line.m_enumPattern;
                    line2.m_dWidth = line.m_dWidth;
                    line2.m_iPatternScale = line.m_iPatternScale;
                    // With gridRowsWire each row gets its own blend, and alpha advances once per
                    // row. Otherwise the temporary style takes line's color.
                    if (gridRowsWire)
                    {
                        double val = 100 * alpha / Steps;
                        line2.natja = color2.CalculateGradient(color1, val);
                        primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                        alpha++;
                    }
                    else
                    {
                        line2.natja = line.natja;
                        primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                    }
                    line2.Dispose();
                }
                else
                {
                    // The same choice as above, made directly in the MakeLineDrawData arguments
                    // when no temporary style is needed.
                    if (gridRowsWire)
                    {
                        double val = 100 * alpha / Steps;
                        primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                              ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                              (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, color2.CalculateGradient(color1, val).ToArgb(),
                              line.natjn, true, false, true));
                        alpha++;
                    }
                    else
                    {
                        primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                                  ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                                  (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, line.natja.ToArgb(),
                                  line.natjn, true, false, true));
                    }
                }
            }
            return primitives;
        }
        /// <summary>
        /// Creates the base wireframe paletted along X with combination of line primitives for each grid unit.
        /// </summary>
        /// <param name="left">X of the left side.</param>
        /// <param name="bottom">Y of the bottom.</param>
        /// <param name="width">Width of the area.</param>
        /// <param name="height">Depth of the area.</param>
        /// <param name="wfStepX">Grid density X.</param>
        /// <param name="wfStepY">Grid density Y.</param>
        /// <param name="type">Wireframe type.</param>
        /// <param name="values">List of paletted steps.</param>
        /// <param name="seriesId">SeriesID used for reference for the Y data.</param>
        /// <param name="line">Line to be painted.</param>
        /// <param name="gridRowsWire">Paint each grid unit with interpolated colors.</param>
        /// <param name="useCopy">Use Directx Copy?</param>
        /// <returns>List of Rendering Definitions</returns>
        private List<DrawData> CreatePalettedWireframe(float left, float bottom, float width, float height, float wfStepX, float wfStepY,
            SurfaceWireframeType3D type, List<PaletteStep> values, int seriesId, LineStyle line, bool gridRowsWire, bool useCopy = false)
        {
            List<DrawData> primitives = new List<DrawData>();
            // Color selection matches CreatePalettedWireframeDownward, but here there is no option
            // to reverse the gradient.
            ElvaRo.RenderingDefinitions.ColorRD color1 = values.Count <= seriesId ? ElvaRo.RenderingDefinitions.ColorRD.Red : values[seriesId].m_colorRD;
            ElvaRo.RenderingDefinitions.ColorRD color2 = 1 <= seriesId ? values[seriesId - 1].m_colorRD : color1;
            if (type == SurfaceWireframeType3D.Wireframe)
            {
                gridRowsWire = false;
                color1 = line.natja;
            }
            else if (type == SurfaceWireframeType3D.WireframePalettedByY || type == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // The paletted types push color1 into line, which the single-color branches below
                // use.
                line.natja = color1;
            }

            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2];

            double alpha = 0;
            // Here Steps counts grid units along X, so the gradient runs across the width rather
            // than down the height.
            double Steps = width / wfStepX;

            // First pass: rows from bottom upward. With gridRowsWire, each row is split into
            // one-unit segments colored by their column index, and alpha restarts at 0 for every
            // row.
            for (float z = bottom; z < bottom + height; z += wfStepY)
            {
                if (gridRowsWire)
                {
                    alpha = 0;
                    // Segments stay one unit inside the right edge, because the loop only runs
                    // while x < left + width - 1.
                    for (float x = left; x < (left + width) - 1; x += wfStepX)
                    {
                        // The last segment is pulled back to end at left + width - 1. Example:
                        // left 0, width 25, wfStepX 10 give segments 0–10, 10–20 and 14–24 with
                        // val 0, 40 and 80; the increment then sets x to 24 and the row ends.
                        if (left + width - 1 < x + wfStepX)
                        {
                            x = left + width - wfStepX - 1;
                        }
                        double val = 100 * alpha / Steps;
                        points[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, z);
                        points[1] = new ElvaRo.RenderingDefinitions.PointFloat(x + wfStepX, z);

                        if (useCopy)
                        {
                            LineStyle line2 = new LineStyle(null);
                            line2.natja = color2.CalculateGradient(color1, val);
                            line2.m_enumAntiAliasing = line.m_enumAntiAliasing;
                            line2.natjn = line.natjn;
                            line2.m_enumPattern = line.m_enumPattern;
                            line2.m_dWidth = line.m_dWidth;
                            line2.m_iPatternScale = line.m_iPatternScale;
                            primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                            line2.Dispose();
                        }
                        else
                        {
                            primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                                 ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                                 (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, color2.CalculateGradient(color1, val).ToArgb(),
                                 line.natjn, true, false, true));
                        }
                        alpha++;
                    }
                }
                else
                {
                    // Without per-unit coloring, each row is one full-width line in line's color.
                    points[0] = new ElvaRo.RenderingDefinitions.PointFloat(left, z);
                    points[1] = new ElvaRo.RenderingDefinitions.PointFloat(left + width, z);
                    if (useCopy)
                    {
                        primitives.Add(this.lmtlq.dyckn(points, true, line, false));
                    }
                    else
                    {
                        primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                             ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                             (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, line.natja.ToArgb(),
                             line.natjn, true, false, true));
                    }
                }
            }

            // Second pass: one full-height line per column. With gridRowsWire, its color uses the
            // same column-index progression, so each vertical line shares the blend of the row
            // segments that start at the same x.
            alpha = 0;
            Steps = width / wfStepX;
            for (float x = left; x < left + width; x += wfStepX)
            {
                points[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, bottom);
                points[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, bottom + height);

                if (gridRowsWire)
                {
                    double val = 100 * alpha / Steps;
                    if (useCopy)
                    {
                        LineStyle line2 = new LineStyle(null);
                        line2.m_enumAntiAliasing = line.m_enumAntiAliasing;
                        line2.natjn = line.natjn;
                        line2.m_enumPattern = line.m_enumPattern;
                        line2.m_dWidth = line.m_dWidth;
                        line2.m_iPatternScale = line.m_iPatternScale;
                        line2.natja = color2.CalculateGradient(color1, val);
                        primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                        line2.Dispose();
                    }
                    else
                    {
                        primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                              ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                              (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, color2.CalculateGradient(color1, val).ToArgb(),
                              line.natjn, true, false, true));
                    }
                    alpha++;
                }
                else
                {
                    if (useCopy)
                    {
                        primitives.Add(this.lmtlq.dyckn(points, true, line, false));
                    }
                    else
                    {
                        primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                               ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                               (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, line.natja.ToArgb(),
                               line.natjn, true, false, true));
                    }
                }
            }
            return primitives;
        }

        /// <summary>
        /// Extract color from ILegendBoxItem
        /// </summary>
        /// <param name="series">Series.</param>
        /// <param name="index">Index.</param>
        /// <returns>Color</returns>
        private static ElvaRo.RenderingDefinitions.ColorRD GetSeriesTitleColor(ILegendBoxItem series, int index)
        {
            // When IsPaletted is false, the color comes from the palette's legend-box step list at
            // index, which must be in range for that list. When IsPaletted is true,
            // ContourLineColor is returned for every index.
            if (!series.IsPaletted)
            {
                return series.Palette.m_listSortedPaletteStepsForLegendBox[index].m_colorRD;
            }
            else
            {
                return series.ContourLineColor;
            }
        }
        /// <summary>
        /// Creates the base wireframe in spectrum colors along X with combination of line primitives, drawn downwards from the bottom line.
        /// </summary>
        /// <param name="left">X of the left side.</param>
        /// <param name="bottom">Y of the bottom.</param>
        /// <param name="width">Width of the area.</param>
        /// <param name="height">Depth of the area.</param>
        /// <param name="wfStepX">Grid density X.</param>
        /// <param name="wfStepY">Grid density Y.</param>
        /// <param name="type">Wireframe type.</param>
        /// <param name="line">Line to be painted.</param>
        /// <param name="useCopy">use DX copy?</param>
        /// <returns>List of primitives painted.</returns>
        private List<DrawData> CreateSpectrumWireframeColumns(float left, float bottom, float width, float height, float wfStepX, float wfStepY, SurfaceWireframeType3D type, LineStyle line, bool useCopy = false)
        {
            List<DrawData> primitives = new List<DrawData>();
            ElvaRo.RenderingDefinitions.ColorRD color1 = ElvaRo.RenderingDefinitions.ColorRD.Red;
            ElvaRo.RenderingDefinitions.ColorRD color2 = ElvaRo.RenderingDefinitions.ColorRD.Violet;

            ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2];

            // Shifted by one as in CreatePalettedWireframeDownward. Both passes run from this
            // bottom toward bottom - height.
            bottom--;

            // Bands are width / colorCount wide along X. xx is the left edge of the current band
            // and alpha is its index into ColorSpectrumArray.
            int colorCount = ColorSpectrumArray.Length - 1;
            float step = width / (colorCount);
            float xx = left;
            int alpha = 0;
            // First pass: one full-height vertical line per column, colored by the column's
            // position inside its band.
            for (float x = left; x < left + width; x += wfStepX)
            {
                // The band advances at most once per column, as soon as x passes the band's right
                // edge. val is then the percentage of the way through that band.
                if ((xx + step) < x)
                {
                    xx += step;
                    alpha++;
                }
                double val = (x - xx) / step * 100;

                color1 = ColorSpectrumArray[alpha];
                color2 = ColorSpectrumArray[alpha + 1];

                points[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, bottom);
                points[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, bottom - height);

                if (useCopy)
                {
                    LineStyle line2 = new LineStyle(null);
                    line2.natja = color1.CalculateGradient(color2, val);
                    line2.m_enumAntiAliasing = line.m_enumAntiAliasing;
                    line2.natjn = line.natjn;
                    line2.m_enumPattern = line.m_enumPattern;
                    line2.m_dWidth = line.m_dWidth;
                    line2.m_iPatternScale = line.m_iPatternScale;
                    primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                    line2.Dispose();
                }
                else
                {
                    primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                          ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                          (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, color1.CalculateGradient(color2, val).ToArgb(),
                          line.natjn, true, false, true));
                }
            }

            // Second pass: rows from bottom toward bottom - height, each split into one-unit
            // segments whose colors follow the same X bands. Band tracking restarts for every row.
            for (float z = bottom; bottom - height < z; z -= wfStepY)
            {
                xx = left;
                alpha = 0;
                for (float x = left; x < left + width; x += wfStepX)
                {

                    // The last segment is moved back to end exactly at left + width, and the next
                    // increment reaches that edge and ends the row. Example: left 0, width 25,
                    // wfStepX 10 give segments 0–10, 10–20 and 15–25.
                    if (left + width < x + wfStepX)
                    {
                        x = left + width - wfStepX;
                    }

                    if ((xx + step) < x)
                    {
                        xx += step;
                        alpha++;
                    }
                    double val = (x - xx) / step * 100;

                    color1 = ColorSpectrumArray[alpha];
                    color2 = ColorSpectrumArray[alpha + 1];

                    points[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, z);
                    points[1] = new ElvaRo.RenderingDefinitions.PointFloat(x + wfStepX, z);

                    if (useCopy)
                    {
                        LineStyle line2 = new LineStyle(null);
                        line2.natja = color1.CalculateGradient(color2, val);
                        line2.m_enumAntiAliasing = line.m_enumAntiAliasing;
                        line2.natjn = line.natjn;
                        line2.m_enumPattern = line.m_enumPattern;
                        line2.m_dWidth = line.m_dWidth;
                        line2.m_iPatternScale = line.m_iPatternScale;
                        primitives.Add(this.lmtlq.dyckn(points, true, line2, false));
                        line2.Dispose();
                    }
                    else
                    {
                        primitives.Add(this.m_rd.MakeLineDrawData(points, true, (float)line.m_dWidth,
                             ChartExtensions.ToLineDash(line.m_enumPattern), line.m_iPatternScale,
                             (ElvaRo.RenderingDefinitions.LineAntialias)line.m_enumAntiAliasing, color1.CalculateGradient(color2, val).ToArgb(),
                             line.natjn, true, false, true));
                    }
                }
            }
            return primitives;
        }
    }
}
