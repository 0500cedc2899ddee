/*
 * Overrides ProfessionalColorTable so menu borders draw in translucent white, and pressed or
 * selected menu items fill with one translucent blue.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CScan
{
    internal class MenuColorTable : ProfessionalColorTable
    {
        /// <summary>
        /// Alpha 70 of 255 makes the white border roughly 27% opaque.
        /// </summary>
        public override Color MenuItemBorder
        {
            get { return Color.FromArgb(70, 255, 255, 255); }
        }

        public override Color MenuBorder
        {
            get { return Color.FromArgb(70, 255, 255, 255); }
        }

        public override Color MenuItemPressedGradientBegin
        {
            // Begin and end match, so the gradient fills as a flat tint; alpha 50 is roughly 20%
            // opaque.
            get { return Color.FromArgb(50, 50, 100, 250); }
        }

        public override Color MenuItemPressedGradientEnd
        {
            get { return Color.FromArgb(50, 50, 100, 250); }
        }

        public override Color MenuItemSelectedGradientBegin
        {
            get { return Color.FromArgb(50, 50, 100, 250); }
        }

        public override Color MenuItemSelectedGradientEnd
        {
            get { return Color.FromArgb(50, 50, 100, 250); }
        }

        public MenuColorTable()
        {
        }
    }
}
