// Out of the build: first-commit members of LegendBoxLayoutUtils.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
	internal static partial class LegendBoxLayoutUtils
	{
        /// <summary>
        /// The older single-box path. It decides the size from auto-size or a mouse resize, updates
        /// the scroll bars, and then places the box. A resize is detected from the chart's own
        /// cached actual size.
        /// </summary>
        internal static void UpdateMouseActivePosition(LightningChart lightningChart, LegendBoxBase legendBox, int iColumnWidth, int iColumnCount, int iRowHeight, int iRowCount, out int iLegendBoxX, out int iLegendBoxY, out int iLayoutWidth, out int iLayoutHeight, int iTitlesMarginFromMinSize)
        {
            if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                legendBox.ChangePositionIfMouseMoved(LegendBoxPosition.Manual);
            }
            else if (legendBox.m_bAllowMouseResize && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
            {
                legendBox.m_bAutoSize = false;
                legendBox.m_bSkipDependencyPropertyChangedCallback = true;
                legendBox.SetCurrentValue(LegendBoxBase.AutoSizeProperty, false);
                legendBox.m_bSkipDependencyPropertyChangedCallback = false;
                legendBox.InvalidateBackground();
                if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    legendBox.m_layout = LegendBoxLayout.Horizontal;
                }
                else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    legendBox.m_layout = LegendBoxLayout.Vertical;
                }
                legendBox.m_bSkipDependencyPropertyChangedCallback = true;
                legendBox.SetCurrentValue(LegendBoxBase.LayoutProperty, legendBox.m_layout);
                legendBox.m_bSkipDependencyPropertyChangedCallback = false;
            }

            PointInt ptOutput;
            if (legendBox.m_bAutoSize == true)
            {
                // The auto-size height takes 8 px off the content height, while the scroll-range
                // content below does not. A box sized this way is 8 px shorter than its content,
                // which can show a vertical scroll bar when auto-size is later turned off.
                iLayoutHeight = iRowHeight * iRowCount + 2 * iTitlesMarginFromMinSize - 8;
                iLayoutWidth = iColumnWidth * iColumnCount + 2 * iTitlesMarginFromMinSize;
                legendBox.m_bHeightInitialized = true;
                legendBox.m_bWidthInitialized = true;
            }
            else
            {
                int iMouseDraggedOrFinalLayoutHeight;
                if (legendBox.m_bHeightInitialized == false)
                {
                    iLayoutHeight = iRowHeight * iRowCount + 2 * iTitlesMarginFromMinSize - 8;
                    iMouseDraggedOrFinalLayoutHeight = iLayoutHeight;
                    legendBox.m_bHeightInitialized = true;

                }
                else
                {
                    iMouseDraggedOrFinalLayoutHeight = legendBox.m_iHeight;
                }

                int iMouseDraggedOrFinalLayoutWidth;
                if (legendBox.m_bWidthInitialized == false)
                {
                    iLayoutWidth = iColumnWidth * iColumnCount + 2 * iTitlesMarginFromMinSize;
                    iMouseDraggedOrFinalLayoutWidth = iLayoutWidth;
                    legendBox.m_bWidthInitialized = true;

                }
                else
                {
                    iMouseDraggedOrFinalLayoutWidth = legendBox.m_iWidth;
                }

                int iContentHeight = iRowHeight * iRowCount + 2 * iTitlesMarginFromMinSize;
                int iContentWidth = iColumnWidth * iColumnCount + 2 * iTitlesMarginFromMinSize;

                int iScrollBarHeight;
                int iScrollBarWidth;
                switch (legendBox.m_scrollBarVisibility)
                {
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                        iScrollBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        iScrollBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                        iScrollBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        iScrollBarWidth = 0;
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                        iScrollBarHeight = 0;
                        iScrollBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    default:
                        iScrollBarHeight = 0;
                        iScrollBarWidth = 0;
                        break;
                }
                if (iContentHeight - 2 * legendBox.m_iBorderWidth > iMouseDraggedOrFinalLayoutHeight - (2 * legendBox.m_iBorderWidth + iScrollBarHeight))
                {
                    legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(iContentHeight - 2 * legendBox.m_iBorderWidth - 1L);
                    legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(long)(iMouseDraggedOrFinalLayoutHeight - (2 * legendBox.m_iBorderWidth + iScrollBarHeight));
                }
                else
                {
                    legendBox.m_verticalScrollBar.m_dValue = 0;
                    legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
                }

                if (iContentWidth - 2 * legendBox.m_iBorderWidth > iMouseDraggedOrFinalLayoutWidth - (2 * legendBox.m_iBorderWidth + iScrollBarWidth))
                {
                    legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(iContentWidth - 2 * legendBox.m_iBorderWidth - 1L);
                    legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(long)(iMouseDraggedOrFinalLayoutWidth - (2 * legendBox.m_iBorderWidth + iScrollBarWidth));
                }
                else
                {
                    legendBox.m_horizontalScrollBar.m_dValue = 0;
                    legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
                }

                iLayoutHeight = iMouseDraggedOrFinalLayoutHeight;
                iLayoutWidth = iMouseDraggedOrFinalLayoutWidth;
            }
            legendBox.m_iHeight = iLayoutHeight;
            legendBox.m_iWidth = iLayoutWidth;
            legendBox.m_bSkipDependencyPropertyChangedCallback = true;
            legendBox.SetCurrentValue(LegendBoxBase.WidthProperty, iLayoutWidth);
            legendBox.SetCurrentValue(LegendBoxBase.HeightProperty, iLayoutHeight);
            legendBox.m_bSkipDependencyPropertyChangedCallback = false;

            if (lightningChart.m_dLastActualHeight != lightningChart.ActualHeight || lightningChart.m_dLastActualWidth != lightningChart.ActualWidth)
            {
                if (legendBox.m_bDraggedByUser)
                {
                    iLegendBoxX = legendBox.m_iLeft;
                    iLegendBoxY = legendBox.m_iTop;
                }
                else
                {
                    ViewBase view = legendBox.m_owner as ViewBase;
                    if (view.m_bAutoSizeMargins)
                    {
                        // Reserves the box size plus 8 px in the margins before placing it, so the
                        // Graph* anchors put the box inside the reserved margin.
                        int iReservedWidth = iLayoutWidth + 8;
                        int iReservedHeight = iLayoutHeight + 8;
                        view.ReserveMarginForLegendBox(iReservedWidth, iReservedHeight, legendBox);
                    }
                    ptOutput = LegendBoxLayoutUtils.CalculateOffsetBasedPosition(legendBox.m_position, legendBox.m_owner as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, iLayoutWidth, iLayoutHeight, lightningChart.m_iGraphWidth, lightningChart.m_iGraphHeight);
                    iLegendBoxX = ptOutput.X;
                    iLegendBoxY = ptOutput.Y;
                }
                lightningChart.m_dLastActualHeight = lightningChart.ActualHeight;
                lightningChart.m_dLastActualWidth = lightningChart.ActualWidth;
            }
            else if (legendBox.m_bDraggedByUser == true)
            {
                if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    ptOutput = new PointInt(legendBox.m_iDragStartItemPositionX + legendBox.m_iMouseMoveOffsetFromDownX, legendBox.m_iDragStartItemPositionY + legendBox.m_iMouseMoveOffsetFromDownY);
                    // Always true inside this branch. The counter counts the passes that move the
                    // box by dragging.
                    if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        lightningChart.MouseMoved_LegendboxPositionCounter++;
                    }

                    iLegendBoxX = ptOutput.X;
                    iLegendBoxY = ptOutput.Y;
                }
                else
                {
                    iLegendBoxX = legendBox.m_iLeft;
                    iLegendBoxY = legendBox.m_iTop;
                }

                legendBox.m_offset.X = iLegendBoxX;
                legendBox.m_offset.Y = iLegendBoxY;
                legendBox.m_bSkipDependencyPropertyChangedCallback = true;
                legendBox.Offset.SetCurrentValue(PointIntXY.XProperty, iLegendBoxX);
                legendBox.Offset.SetCurrentValue(PointIntXY.YProperty, iLegendBoxY);
                legendBox.m_bSkipDependencyPropertyChangedCallback = false;
            }
            else
            {
                ViewBase view = legendBox.m_owner as ViewBase;
                if (view.m_bAutoSizeMargins)
                {
                    int iReservedWidth = iLayoutWidth + 8;
                    int iReservedHeight = iLayoutHeight + 8;
                    view.ReserveMarginForLegendBox(iReservedWidth, iReservedHeight, legendBox);
                }
                ptOutput = LegendBoxLayoutUtils.CalculateOffsetBasedPosition(legendBox.m_position, legendBox.m_owner as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, iLayoutWidth, iLayoutHeight, lightningChart.m_iGraphWidth, lightningChart.m_iGraphHeight);
                iLegendBoxX = ptOutput.X;
                iLegendBoxY = ptOutput.Y;
            }
            legendBox.m_iLeft = iLegendBoxX;
            legendBox.m_iTop = iLegendBoxY;
            // Size-change handlers run only when the width or height actually differs from the
            // last pass.
            if (iLayoutWidth != legendBox.m_iPreviousLegendBoxWidth || iLayoutHeight != legendBox.m_iPreviousLegendBoxHeight)
            {
                legendBox.OnSizeChanged();
                legendBox.m_iPreviousLegendBoxWidth = iLayoutWidth;
                legendBox.m_iPreviousLegendBoxHeight = iLayoutHeight;
            }
        }
	}
}
