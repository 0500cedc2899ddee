// The annotation target and anchor nibs (RenderAnnotationTargetNib, RenderAnnotationAnchorNib). The annotation passes
// call them around the rotation and resize nibs, which DrawAnnotationEndHandles draws. Names as DrawAnnotationEndHandles
// uses them: blink gradient rbiwi, active effect count rbixa.
using ElvaRo.WPF.Charting.Annotations;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        /// <summary>
        /// This follows the same highlight rule as the rotation nib, but uses the moving-target
        /// state and the target-nib mouse-over state.
        /// </summary>
        private void RenderAnnotationTargetNib(AnnotationBase annotation, ref global::ElvaRo.RenderingEngine.DrawData ddSelectedStateTargetNib, double cdHighLightGradientPosition)
        {
            global::ElvaRo.RenderingEngine.DrawData ddSelectedStateTargetNib_highlighted = null;
            if (annotation.m_eSelectedState == AnnotationBase.SelectedState.MovingTarget
                || annotation.m_eMouseOverState == AnnotationBase.MouseOverState.TargetNib)
            {
                if (annotation.m_mouseHighlight == Highlight.Simple)
                    ddSelectedStateTargetNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateTargetNib, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), cdHighLightGradientPosition);
                else if (annotation.m_mouseHighlight == Highlight.Blink)
                {
                    ddSelectedStateTargetNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateTargetNib, rbiwi, cdHighLightGradientPosition);
                    rbixa++;
                }
            }
            if (ddSelectedStateTargetNib_highlighted != null)
            {
                m_rd.DrawWithDrawData(ddSelectedStateTargetNib_highlighted);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(ddSelectedStateTargetNib_highlighted);
            }
            else
                m_rd.DrawWithDrawData(ddSelectedStateTargetNib);
        }

        /// <summary>
        /// This follows the same highlight rule as the rotation nib, but uses the anchor-adjusting
        /// state and the anchor-nib mouse-over state.
        /// </summary>
        private void RenderAnnotationAnchorNib(AnnotationBase annotation, ref global::ElvaRo.RenderingEngine.DrawData ddSelectedStateAnchorNib, double cdHighLightGradientPosition)
        {
            global::ElvaRo.RenderingEngine.DrawData ddSelectedStateAnchorNib_highlighted = null;
            if (annotation.m_eSelectedState == AnnotationBase.SelectedState.AdjustingAnchor
                || annotation.m_eMouseOverState == AnnotationBase.MouseOverState.AnchorNib)
            {
                if (annotation.m_mouseHighlight == Highlight.Simple)
                    ddSelectedStateAnchorNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateAnchorNib, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), cdHighLightGradientPosition);
                else if (annotation.m_mouseHighlight == Highlight.Blink)
                {
                    ddSelectedStateAnchorNib_highlighted = m_rd.MakeHighlightedTriangleDrawData(ddSelectedStateAnchorNib, rbiwi, cdHighLightGradientPosition);
                    rbixa++;
                }
            }
            if (ddSelectedStateAnchorNib_highlighted != null)
            {
                m_rd.DrawWithDrawData(ddSelectedStateAnchorNib_highlighted);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(ddSelectedStateAnchorNib_highlighted);
            }
            else
                m_rd.DrawWithDrawData(ddSelectedStateAnchorNib);
        }
    }
}
