/*
 * Professional tool strip renderer that draws menus with MenuColorTable's colours.
 */
using System.Windows.Forms;

namespace CScan
{
    internal class MenuRenderer : ToolStripProfessionalRenderer
    {
        public MenuRenderer() : base(new MenuColorTable())
        {
        }
    }
}
