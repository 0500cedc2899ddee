// Joined from 011_ElvaRoWinFormsCharting/src/LegendBox.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.Drawing.Drawing2D;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.BindableCharting
{
    internal abstract class LegendBox : UiElement, ILegendBox
    {
        internal abstract void Render(IRenderingEngine iRengineD2D);

        /// <summary>
        /// Creates a legend with no parent node or UI settings.
        /// </summary>
        internal LegendBox() : this(null, null) { }

        internal LegendBox(IChartNode parentNode, IUiSettings parentUI) : base(parentNode, parentUI)
        {
        }

        /// <summary>
        /// Interface calls reach the subclass's Render here; explicit implementation keeps it
        /// callable only through ILegendBox.
        /// </summary>
        void ILegendBox.Render(IRenderingEngine iRengineD2D)
        {
            Render(iRengineD2D);
        }
    }


}
