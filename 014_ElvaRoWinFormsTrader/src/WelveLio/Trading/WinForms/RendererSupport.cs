/*
 * Defines a tool strip color scheme where selected and pressed menu items get a translucent blue
 * fill, and menu and item borders get a faint translucent white. The renderer hands this table to
 * the professional renderer base, which paints with it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WelveLio.Trading.WinForms
{
    class OrderCaptureToolStripColorTable : ProfessionalColorTable
    {
        public override Color MenuItemSelectedGradientBegin
        {
            // Begin and end colors match, so the highlight paints flat; alpha 0x32 (50 of 255) is
            // about 20% opaque.
            get { return Color.FromArgb(0x32, 0x32, 0x64, 0xfa); }
        }

        public override Color MenuItemSelectedGradientEnd
        {
            get { return Color.FromArgb(0x32, 0x32, 0x64, 0xfa); }
        }

        public override Color MenuBorder
        {
            get { return Color.FromArgb(0x46, 0xff, 0xff, 0xff); }
        }

        public override Color MenuItemPressedGradientBegin
        {
            get { return Color.FromArgb(0x32, 0x32, 0x64, 0xfa); }
        }

        public override Color MenuItemPressedGradientEnd
        {
            get { return Color.FromArgb(0x32, 0x32, 0x64, 0xfa); }
        }

        public override Color MenuItemBorder
        {
            get { return Color.FromArgb(0x46, 255, 255, 255); }
        }
    }

    class OrderCaptureToolStripRenderer : ToolStripProfessionalRenderer
    {
        public OrderCaptureToolStripRenderer()
            : base(new OrderCaptureToolStripColorTable())
        {
        }
    }
}
