/*
 * Draws the visible 3D axes and collects the text items they produce into one list for a later
 * batched text draw. The camera's view and projection transforms, culling off and the default
 * material are set once, before any axis draws. RenderAxis3D then runs for each visible axis in a
 * fixed order: X primary, X secondary, Y primary, Y secondary, Z primary, Z secondary. Its outputs
 * go into three buckets, which are joined at the end, and culling is set back to counterclockwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
        /// <summary>
        /// drawItems is never null; it is an empty list when no axis is visible.
        /// </summary>
        private void RenderAxes3D(out System.Collections.Generic.List<BatchTextDrawItem> drawItems)
        {
            // The auxiliary depth-stencil surface is switched off before any axis geometry is
            // drawn.
            m_rd.DisableAuxDepthStencilSurface();
            // RenderAxis3D relies on these camera matrices from the shared lmtbs state, so they
            // must be set before the first call.
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, lmtbs.m_camera.matView);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, lmtbs.m_camera.matProjection);
            // Culling is off so that axis geometry draws whichever way its faces wind; it is
            // turned back on at the end of the method.
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
            m_rd.SetMaterial(lmtbs.m_materialDefault);
            // list1 collects the result, list2 takes each call's first output and is overwritten
            // on every call, list3 gathers axis text and list4 gathers crosshair text.
            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> list1, list2, list3, list4;
            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> textLists, crosshairTextLists;
            ElvaRo.RenderingDefinitions.BatchTextDrawItem slAxis, slCrosshair;
            list1 = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            list2 = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            list3 = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            list4 = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            // These are only starting values; each RenderAxis3D call assigns all of its out
            // arguments again.
            slAxis = null;
            textLists = null;
            slCrosshair = null;
            crosshairTextLists = null;
            if (m_view3D.m_XAxisPrimary3D.m_bVisible)
            {
                RenderAxis3D(m_view3D.m_XAxisPrimary3D, out list2, out slAxis, out textLists, out slCrosshair, out crosshairTextLists);
                // RenderAxis3D may leave any of its outputs null, so each one is checked before it is
                // merged.
                if (list2 != null)
                    list1.AddRange(list2);

                if (textLists != null)
                    list3.AddRange(textLists);
                // The single slAxis item is appended after the same axis's textLists items, so
                // each axis's text stays grouped in call order.
                if (slAxis != null)
                    list3.Add(slAxis);

                if (crosshairTextLists != null)
                    list4.AddRange(crosshairTextLists);
                // The crosshair item follows its own axis's crosshair text list in list4.
                if (slCrosshair != null)
                    list4.Add(slCrosshair);
            }
            // The secondary X axis is merged exactly like the primary one; the remaining four
            // blocks repeat the same pattern.
            if (m_view3D.m_XAxisSecondary3D.m_bVisible)
            {
                RenderAxis3D(m_view3D.m_XAxisSecondary3D, out list2, out slAxis, out textLists, out slCrosshair, out crosshairTextLists);
                if (list2 != null)
                    list1.AddRange(list2);

                if (textLists != null)
                    list3.AddRange(textLists);
                if (slAxis != null)
                    list3.Add(slAxis);

                if (crosshairTextLists != null)
                    list4.AddRange(crosshairTextLists);
                if (slCrosshair != null)
                    list4.Add(slCrosshair);
            }
            // Y axes come after both X axes, so their items follow the X items in every bucket.
            if (m_view3D.m_YAxisPrimary3D.m_bVisible)
            {
                RenderAxis3D(m_view3D.m_YAxisPrimary3D, out list2, out slAxis, out textLists, out slCrosshair, out crosshairTextLists);
                if (list2 != null)
                    list1.AddRange(list2);

                if (textLists != null)
                    list3.AddRange(textLists);
                if (slAxis != null)
                    list3.Add(slAxis);

                if (crosshairTextLists != null)
                    list4.AddRange(crosshairTextLists);
                if (slCrosshair != null)
                    list4.Add(slCrosshair);
            }
            if (m_view3D.m_YAxisSecondary3D.m_bVisible)
            {
                RenderAxis3D(m_view3D.m_YAxisSecondary3D, out list2, out slAxis, out textLists, out slCrosshair, out crosshairTextLists);
                if (list2 != null)
                    list1.AddRange(list2);

                if (textLists != null)
                    list3.AddRange(textLists);
                if (slAxis != null)
                    list3.Add(slAxis);

                if (crosshairTextLists != null)
                    list4.AddRange(crosshairTextLists);
                if (slCrosshair != null)
                    list4.Add(slCrosshair);
            }
            // Z axes are handled last, so their items end each bucket.
            if (m_view3D.m_ZAxisPrimary3D.m_bVisible)
            {
                RenderAxis3D(m_view3D.m_ZAxisPrimary3D, out list2, out slAxis, out textLists, out slCrosshair, out crosshairTextLists);
                if (list2 != null)
                    list1.AddRange(list2);

                if (textLists != null)
                    list3.AddRange(textLists);
                if (slAxis != null)
                    list3.Add(slAxis);

                if (crosshairTextLists != null)
                    list4.AddRange(crosshairTextLists);
                if (slCrosshair != null)
                    list4.Add(slCrosshair);
            }
            if (m_view3D.m_ZAxisSecondary3D.m_bVisible)
            {
                RenderAxis3D(m_view3D.m_ZAxisSecondary3D, out list2, out slAxis, out textLists, out slCrosshair, out crosshairTextLists);
                if (list2 != null)
                    list1.AddRange(list2);

                if (textLists != null)
                    list3.AddRange(textLists);
                if (slAxis != null)
                    list3.Add(slAxis);

                if (crosshairTextLists != null)
                    list4.AddRange(crosshairTextLists);
                if (slCrosshair != null)
                    list4.Add(slCrosshair);
            }

            // Buckets are joined in this order: first outputs, then axis text, then crosshair
            // text. For example, X primary giving 2 first outputs, 3 text items and an slAxis, and
            // Y primary giving 1, 2 and no slAxis, results in 3 items followed by 6 text items and
            // then any crosshair text.
            if (list3 != null)
                list1.AddRange(list3);
            if (list4 != null)
                list1.AddRange(list4);

            // The caller receives the combined list to draw the text in one batch.
            drawItems = list1;

            // This restores counterclockwise culling for the drawing that follows the axes.
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
        }
	}
}
