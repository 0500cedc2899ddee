/*
 * Computes the usable interior of a legend box as one rectangle, which the chart control's legend
 * layout can use.
 */
using System;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting {
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable {


        /// <summary>
        /// Calculates the inner rectangle of a legend box, excluding its border and, unless auto-sized or ignored, its scroll bars.
        /// The result is clipped so that it does not start at negative coordinates.
        /// </summary>
        private static RectangleRD GetLegendBoxInnerRectangle( LegendBoxBase legendBox, bool ignoreScrollBars = false ) {
            RectangleRD result = legendBox.nvjhs;
            // The border is removed from all four sides, so X and Y move in by one width and each
            // size loses two; border 2 turns (10,10,100,50) into (12,12,96,46).
            result.X += ( float ) legendBox.m_iBorderWidth;
            result.Y += ( float ) legendBox.m_iBorderWidth;
            result.Width -= ( float ) legendBox.m_iBorderWidth * 2f;
            result.Height -= ( float ) legendBox.m_iBorderWidth * 2f;
            if ( !legendBox.m_bAutoSize && !ignoreScrollBars ) {
                if ( legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both ||
                     legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal ) {
                    // Only Height shrinks, not Y, so the bar's space, including its border on both
                    // sides, is taken from the far edge.
                    result.Height -= ( float ) ( ( double ) legendBox.m_horizontalScrollBar.m_size.Height + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth );
                }

                if ( legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both ||
                     legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Vertical ) {
                    // In the same way, Width loses the vertical bar plus twice its border width,
                    // and X stays fixed.
                    result.Width -= ( float ) ( ( double ) legendBox.m_verticalScrollBar.m_size.Width + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth );
                }
            }

            if ( result.X < 0f ) {
                // The part left of zero is cut off: X=-5 with Width 3 gives -2, which is clamped
                // to 0.
                result.Width -= -result.X;
                if ( result.Width < 0f ) {
                    result.Width = 0f;
                }

                result.X = 0f;
            }

            if ( result.Y < 0f ) {
                result.Height -= -result.Y;
                if ( result.Height < 0f ) {
                    result.Height = 0f;
                }

                result.Y = 0f;
            }

            return result;
        }
    }
}
