/*
 * Chart node that draws itself: an IRenderable.Render call is forwarded to an internal abstract
 * Render that subclasses implement.
 */
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting
{
    internal abstract class RenderingContextBase : ChartNodeBase, IRenderable
    {
        internal abstract void Render(IRenderingEngine engine);

        /// <summary>
        /// Explicit implementation keeps Render off the class's public members, so it is reached
        /// through the IRenderable interface.
        /// </summary>
        void IRenderable.Render(IRenderingEngine engine)
        {
            Render(engine);
        }
        internal RenderingContextBase()
            : this(null, null)
        {
        }
        internal RenderingContextBase(IChartNode owner, IUiSettings settings)
            : base(owner, settings)
        {
        }
    }

}
