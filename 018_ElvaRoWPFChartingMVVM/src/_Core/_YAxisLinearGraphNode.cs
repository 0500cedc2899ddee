/*
 * Abstract linear Y-axis graph node whose interface draw call forwards to an internal abstract
 * draw that subclasses implement.
 */
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM._Core;

namespace ElvaRo.WPF.ChartingMVVM._Core
{
    internal abstract class _YAxisLinearGraphNode : _YAxisGraphNode, I_YAxisLinearGraphNode
    {
        /// <summary>
        /// Passes null for both parent and settings.
        /// </summary>
        internal _YAxisLinearGraphNode() : this(null, null) { }
        internal _YAxisLinearGraphNode(IChartNode parent, IUiSettings setter) : base(parent, setter) { }
        internal abstract void draw(IRenderingEngine re);
        /// <summary>
        /// Interface callers reach the subclass override through this forwarder.
        /// </summary>
        void I_YAxisLinearGraphNode.draw(IRenderingEngine re) { draw(re); }
    }
}
