/*
 * Computes the inner content area of a legend box: its border rectangle is shrunk by the border
 * width on every side, the scroll bar strips are then removed, and finally the result is clipped
 * so it never starts at a negative coordinate. The helper is static and reads the legend box's
 * fields directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart
    : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.ChartingMVVM.IChartNode
    , ElvaRo.WPF.ChartingMVVM.IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Passing ignoreScrollBars as true returns the area including the scroll bar strips.
        /// </summary>
        private static ElvaRo.RenderingDefinitions.RectangleRD GetLegendBoxContentRect(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, bool ignoreScrollBars = false) {
            ElvaRo.RenderingDefinitions.RectangleRD rect = legendBox.m_borderRect;
            rect.X = rect.X + legendBox.m_iBorderWidth;
            rect.Y = rect.Y + legendBox.m_iBorderWidth;
            // Both edges are removed: a 100-wide border rectangle with border width 2 gives X+2
            // and width 96.
            rect.Width -= legendBox.m_iBorderWidth * 2;
            rect.Height -= legendBox.m_iBorderWidth * 2;
            // Auto-sized legend boxes reserve no scroll bar space.
            if (!legendBox.m_bAutoSize && !ignoreScrollBars) {
                if (legendBox.m_scrollBarVisibility == ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Both || legendBox.m_scrollBarVisibility == ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal) {
                    // The horizontal bar takes its height plus its border on both edges from the
                    // bottom.
                    rect.Height -= (float)(legendBox.m_horizontalScrollBar.m_size.Height + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                }

                if (legendBox.m_scrollBarVisibility == ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Both || legendBox.m_scrollBarVisibility == ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.LegendBoxScrollBarVisibility.Vertical) {
                    rect.Width -= (float)(legendBox.m_verticalScrollBar.m_size.Width + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                }
            }

            // Clipping trims the overhang. With X = -5 and width 50, the width becomes 45 and X
            // becomes 0. The width never goes below 0.
            if (rect.X < 0f)
            {
                rect.Width -= -rect.X;
                if (rect.Width < 0f)
                {
                    rect.Width = 0f;
                }

                rect.X = 0f;
            }

            if (rect.Y < 0f)
            {
                rect.Height -= -rect.Y;
                if (rect.Height < 0f)
                {
                    rect.Height = 0f;
                }

                rect.Y = 0f;
            }
            return rect;
        }
    }
}
