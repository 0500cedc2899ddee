/*
 * Supplies a menu renderer whose color table swaps the default borders and highlights for
 * translucent colors; the professional base renderer reads these overrides when it paints menus.
 */
using System.Collections.Concurrent;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo;
using System.Drawing;

namespace LightningChart.Trading
{
    internal class NoHighlightsMenuRenderer : ToolStripProfessionalRenderer
    {
        public NoHighlightsMenuRenderer() : base(new NoHighlightsColorTable())
        {
        }
    }

    internal class NoHighlightsColorTable : ProfessionalColorTable
    {
        /// <summary>
        /// Alpha 70 of 255 makes the white border partly see-through, so it blends with the menu
        /// behind it.
        /// </summary>
        public override Color MenuItemBorder { get { return Color.FromArgb(70, 255, 255, 255); } }
        public override Color MenuBorder { get { return Color.FromArgb(70, 255, 255, 255); } }
        /// <summary>
        /// Begin and end share one color, so pressed and selected items get a flat translucent blue
        /// fill, not a gradient.
        /// </summary>
        public override Color MenuItemPressedGradientBegin { get { return Color.FromArgb(50, 50, 100, 250); } }
        public override Color MenuItemPressedGradientEnd { get { return Color.FromArgb(50, 50, 100, 250); } }
        public override Color MenuItemSelectedGradientBegin { get { return Color.FromArgb(50, 50, 100, 250); } }
        public override Color MenuItemSelectedGradientEnd { get { return Color.FromArgb(50, 50, 100, 250); } }
    }
}
