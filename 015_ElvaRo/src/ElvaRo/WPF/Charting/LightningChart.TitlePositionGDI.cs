// CalculateTitlePositionGDI (LanneRen.MapsGdi:738 caches its result, rbkcy(view)). Names, as its DirectX counterpart CalculateChartTitlePosition
// (LanneRen.TitlesAndOverlays) uses them: text measure rbjbe, client size rbixd/rbixc, top X axes height rbjfm, label dimension
// rbqar, title size rbnbf.Height, the sample label string StringTable.rbqwg(81392); CalculateTitlePosition
// (LanneRen_WPF_net40) places a dragged title.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        /// <summary>
        /// Works out where the chart title is placed and which way its text is aligned. A title
        /// dragged by the user keeps its dragged position. Otherwise the title is placed from its
        /// alignment, the XY margins, any X axis at the top or bottom, and any legend box at the
        /// top or bottom.
        /// </summary>
        private ChartTitlePosition CalculateTitlePositionGDI(Views.ViewBase view)
        {
            ChartTitlePosition position = new ChartTitlePosition();

            if (m_title.m_bDraggedByUser)
            {
                // A dragged title still needs a fresh text measurement, because the dragged
                // location is worked out from it.
                m_title.m_rectTextMeasured = rbjbe(m_title.m_strTitleText, m_title.m_font);
                position.Location = CalculateTitlePosition(m_title, ref position.TextVertAlign, ref position.TextHorizAlign);
                return position;
            }

            position.TextVertAlign = Alignment.Center;

            float fTopYPos = 0;
            float fBottomYPos = 0;
            float fLeftXPos = 0;
            float fRightXPos = 0;
            bool isViewXY = false;

            if (m_chartType == ActiveView.ViewXY)
            {
                isViewXY = true;
                fTopYPos += m_viewXY.m_iMarginTop;
                fBottomYPos = m_viewXY.m_iMarginBottom;
                fLeftXPos = m_viewXY.m_iMarginLeft;
                fRightXPos = m_viewXY.m_iMarginRight;
                // The top margin is reduced by the total height of the top X axes, so that space
                // does not count as free room above the graph.
                fTopYPos -= rbjfm;
            }

            float fPosition = 0;
            int axisHeight = 0;
            float offset = 0;
            float titleHeight = 0;


            m_title.m_rectTextMeasured = rbjbe(m_title.m_strTitleText, m_title.m_font);
            // This is half the title height, used at the end to keep the title center at least
            // this far from the top and bottom edges.
            titleHeight = m_title.m_rectTextMeasured.Height / 2;
            if (m_title.m_enumAlign >= ChartTitleAlignment.TopLeft && m_title.m_enumAlign <= ChartTitleAlignment.TopRight)
            {
                if (isViewXY)
                {
                    if (((object)view) is ViewXY)
                    {
                        ViewXY viewXY = ((object)view) as ViewXY;
                        if (viewXY.m_listXAxes != null)
                        {
                            // Move the top attach point down by the axis heights for the title position
                            foreach (AxisX axisX in viewXY.m_listXAxes)
                            {
                                // Only the first visible axis at 0 percent (the top) is counted.
                                // The loop ends after it, so stacked top axes do not add up.
                                if (axisX.m_bVisible && axisX.m_dPositionInPercents == 0)
                                {
                                    // The height of the sample string in the label font stands for one label
                                    // line.
                                    RectangleRD textSize = rbjbe(StringTable.rbqwg(81392), axisX.m_labelsFont);
                                    int fontHeight = (int)textSize.Height;

                                    // If axisX on the top of the chart move the top title position down by the axis height
                                    axisHeight += (int)axisX.m_dAxisThickness;

                                    if (axisX.m_majorTickStyle.m_bVisible && axisX.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                                        axisHeight += axisX.m_majorTickStyle.m_iLineLength;
                                    else if (axisX.m_majorTickStyle.m_bVisible && axisX.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                        axisHeight += axisX.m_majorTickStyle.m_iLineLength;

                                    // offset holds the axis thickness plus ticks. For
                                    // center-aligned labels, the space is only added when half the
                                    // label size goes past this amount.
                                    offset = axisHeight;
                                    if (axisX.m_enumLabelsPos == Alignment.Near)
                                    {
                                        axisHeight += (int)axisX.m_dLabelTickGap + fontHeight;
                                    }
                                    else if (axisX.m_enumLabelsPos == Alignment.Center && axisX.rbqar / 2 > offset)
                                        axisHeight += fontHeight / 2 - (int)offset;

                                    break;
                                }
                            }
                        }

                        if (viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count)
                        {
                            bool isJustified = false;

                            // Check if a LegendBox is positioned on top.
                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (LegendBoxXY legend in viewXY.m_listLegendBoxes)
                                {
                                    // Positions 0 to 2 are taken as the top legend positions. For
                                    // these, the title is placed at half of the title size, not
                                    // from the margin.
                                    if (legend.m_bVisible && 0 <= (int)legend.m_position && (int)legend.m_position <= 2)
                                    {
                                        fPosition = (m_title.rbnbf.Height / 2);
                                        isJustified = true;
                                        break;
                                    }
                                }
                            }

                            // If not justify with axis x.
                            if (!isJustified)
                            {
                                // For example, a 60 pixel top margin with 10 pixels of axis gives
                                // a title center at y 20.
                                fPosition = fTopYPos / 2 - axisHeight;
                            }
                        }
                        else
                            fPosition = fTopYPos / 2 - axisHeight;
                    }
                    else
                        fPosition = fTopYPos / 2 - axisHeight;
                }
                else
                {
                    // When the chart is not an XY chart, the title sits so that its top edge
                    // touches the top of the control.
                    fPosition = m_title.m_rectTextMeasured.Height / 2;
                }
            }
            else if (m_title.m_enumAlign >= ChartTitleAlignment.BottomLeft && m_title.m_enumAlign <= ChartTitleAlignment.BottomRight)
            {
                if (isViewXY)
                {
                    if (((object)view) is ViewXY)
                    {
                        ViewXY viewXY = ((object)view) as ViewXY;
                        // Move the bottom attach point up by the axis heights for the title position
                        if (viewXY.m_listXAxes != null)
                        {
                            foreach (AxisX axisX in viewXY.m_listXAxes)
                            {
                                // At the bottom, the first visible axis at 100 percent is counted,
                                // with Far ticks and labels in the place of Near.
                                if (axisX.m_bVisible && axisX.m_dPositionInPercents == 100)
                                {
                                    RectangleRD textSize = rbjbe(StringTable.rbqwg(81392), axisX.m_labelsFont);
                                    int fontHeight = (int)textSize.Height;

                                    // If axisX on the bottom of the the chart move the bottom title position up by the axis height
                                    axisHeight += (int)axisX.m_dAxisThickness;

                                    if (axisX.m_majorTickStyle.m_bVisible && axisX.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                                        axisHeight += axisX.m_majorTickStyle.m_iLineLength;
                                    else if (axisX.m_majorTickStyle.m_bVisible && axisX.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                        axisHeight += axisX.m_majorTickStyle.m_iLineLength;

                                    offset = axisHeight;

                                    if (axisX.m_enumLabelsPos == Alignment.Far)
                                    {
                                        axisHeight += (int)axisX.m_dLabelTickGap + fontHeight;
                                    }
                                    else if (axisX.m_enumLabelsPos == Alignment.Center && axisX.rbqar / 2 > offset)
                                        axisHeight += fontHeight / 2 - (int)offset;

                                    break;
                                }
                            }
                        }

                        if (viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count)
                        {
                            bool isJustified = false;

                            // Check if a LegendBox is positioned on bottom.
                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (LegendBoxXY legend in viewXY.m_listLegendBoxes)
                                {
                                    // Positions 5 to 7 are taken as the bottom legend positions.
                                    if (legend.m_bVisible && 5 <= (int)legend.m_position && (int)legend.m_position <= 7)
                                    {
                                        fPosition = rbixc - (m_title.rbnbf.Height / 2);
                                        isJustified = true;
                                        break;
                                    }
                                }
                            }

                            // If not justify with axis x.
                            if (!isJustified)
                            {
                                // For example, with a height of 500, a 40 pixel bottom margin and
                                // 10 pixels of axis, the title center is at y 490. The clamp at
                                // the end then pulls it back inside.
                                fPosition = rbixc - fBottomYPos / 2 + axisHeight;
                            }
                        }
                        else
                            fPosition = rbixc - fBottomYPos / 2 + axisHeight;
                    }
                    else
                        fPosition = rbixc - fBottomYPos / 2 + axisHeight;
                }
                else
                {
                    fPosition = rbixc - m_title.m_rectTextMeasured.Height / 2;
                }
            }
            else
            {
                // Left and right center alignments put the title halfway down the control.
                fPosition = rbixc / 2f;
            }

            float fTotalX = 0;
            float fTotalY = 0;
            float borderWidth = 0;
            BorderType borderType;
            borderType = m_title.m_border.m_style;
            // The border width counts only when there is a border. An Outer border also pushes the
            // title inward from the edge it is attached to.
            if (borderType != BorderType.None)
            {
                borderWidth = (float)m_title.m_border.m_dWidth;
            }


            switch (m_title.m_enumAlign)
            {
                case ChartTitleAlignment.TopLeft:
                    // A title aligned left gets Far horizontal alignment and one aligned right
                    // gets Near. The point is the text's edge nearest to the chart edge, so the
                    // text grows inward.
                    fTotalX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    // For top alignments, the border width is always added once, and once more
                    // when the border is Outer.
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Far;

                    break;
                case ChartTitleAlignment.BottomLeft:
                    fTotalX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Far;

                    break;
                case ChartTitleAlignment.TopLeftMargin:
                    fTotalX = fLeftXPos + m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeftMargin:
                    fTotalX = fLeftXPos + m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopCenter:
                    fTotalX = rbixd / 2f + m_title.m_offset.m_iX;
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Center;
                    break;
                case ChartTitleAlignment.BottomCenter:
                    fTotalX = rbixd / 2f + m_title.m_offset.m_iX;
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Center;
                    break;
                case ChartTitleAlignment.TopRightMargin:
                    fTotalX = rbixd - fRightXPos + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRightMargin:
                    fTotalX = rbixd - fRightXPos + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.TopRight:
                    fTotalX = rbixd + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + borderWidth + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRight:
                    fTotalX = rbixd + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderWidth : 0);
                    position.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.LeftCenter:
                    fTotalX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY;
                    position.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.RightCenter:
                    fTotalX = rbixd + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderWidth : 0);
                    fTotalY = fPosition + m_title.m_offset.m_iY;
                    position.TextHorizAlign = Alignment.Near;
                    break;
            }

            // Keeps the title fully inside the control vertically. For example, a 20 pixel high
            // title on a 300 pixel chart is kept between y 10 and y 290.
            if (fTotalY < titleHeight)
                fTotalY = titleHeight;
            if (rbixc - titleHeight < fTotalY)
                fTotalY = rbixc - titleHeight;

            // The final location is cut to whole pixels.
            position.Location.X = (int)fTotalX;
            position.Location.Y = (int)fTotalY;

            return position;
        }
    }
}
