/*
 * Draws the annotations and axes of the chart's 3D views. DrawAnnotations3D takes the visible
 * annotations of whichever 3D view is active, either the general 3D view or the 3D pie view. For
 * each one it refreshes owners and draw data and may draw a depth-tested target crosshair in 3D
 * inside the view's margin area. It then queues the annotation's fill, border, text and nibs in
 * screen space and draws all gathered texts in one batch. Draw3DAxes sets up the camera
 * transforms, draws every visible axis of m_view3D and hands the collected axis texts back to the
 * caller. Both methods change shared renderer state on m_rd, such as transforms, viewport,
 * Z-buffer and cull mode.
 */
using Matrix = SharpDX.Matrix; // the engine's transform matrix (IRenderingEngine.SetTransform)
using System;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using ElvaRo.WPF.BindableCharting.Views.ViewPie3D;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region members

        /// <summary>
        /// rectOrigViewPort is the viewport put back after a crosshair is drawn in the 3D margin
        /// area, and it is the rectangle reported with the warning when no supported view is
        /// active.
        /// </summary>
        private void DrawAnnotations3D(RectangleRD rectOrigViewPort)
        {
            // Holds only non-null annotations whose m_bVisible is set, in list order.
            List<Annotation3DBase> listAnnotToDraw = new List<Annotation3DBase>();
            if (m_activeView3D == m_view3D)
            {
                int numAnnotations = (m_view3D.m_listAnnotations != null ? m_view3D.m_listAnnotations.Count : 0);
                for (int nIndex = 0; nIndex < numAnnotations; nIndex++)
                {
                    if (m_view3D.m_listAnnotations[nIndex] != null)
                    {
                        // Owners are refreshed for every non-null annotation, including hidden
                        // ones that are not drawn.
                        m_view3D.m_listAnnotations[nIndex].SetSubNodeOwners(m_view3D);
                    }
                    if (m_view3D.m_listAnnotations[nIndex] != null && m_view3D.m_listAnnotations[nIndex].m_bVisible)
                    {
                        listAnnotToDraw.Add(
                            m_view3D.m_listAnnotations[nIndex]);
                    }
                }
            }
            else if (m_activeView3D == m_viewPie3D)
            {
                int numAnnotations = (m_viewPie3D.m_listAnnotations != null ? m_viewPie3D.m_listAnnotations.Count : 0);
                for (int nIndex = 0; nIndex < numAnnotations; nIndex++)
                {
                    if (m_viewPie3D.m_listAnnotations[nIndex] != null)
                    {
                        m_viewPie3D.m_listAnnotations[nIndex].SetSubNodeOwners(m_viewPie3D);
                    }
                    if (m_viewPie3D.m_listAnnotations[nIndex] != null && m_viewPie3D.m_listAnnotations[nIndex].m_bVisible)
                    {
                        listAnnotToDraw.Add(
                            m_viewPie3D.m_listAnnotations[nIndex]);
                    }
                }
            }
            else
            {
                // Neither 3D view is active, so the method reports a warning and returns before
                // touching any render state.
                HandleChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, rectOrigViewPort, @"Drawing of 3D annotation failed. Unsupported view type.");
                return; // Stop here!
            }

            // This is reached only when one of the two views above matched, so anything other than
            // m_view3D here is the pie view.
            View3DBase view3D = (m_activeView3D != m_view3D ? 
                                             m_viewPie3D :
                                             m_view3D);

            // Text items from all annotations are gathered here and drawn in a single batch after
            // the loop.
            List<BatchTextDrawItem> listTexts = new List<BatchTextDrawItem>();
            foreach (Annotation3DBase annot in listAnnotToDraw)
            {
                if (annot != null)
                {
                    annot.SetSubNodeOwners(view3D);
                }

                // Throwing away the cached projection forces RebuildTargetCrosshairDrawData below,
                // when the crosshair applies. This makes the crosshair geometry rebuild on every
                // draw while the annotation is selected or its crosshair is forced On.
                if (annot.m_interactionState == UserInteractiveObject.InteractionState.Selected ||
                    annot.m_eTargetCrosshair == TargetCrossHair.On)
                {
                    annot.m_ddTargetProjection = null;
                }
                
                // Only the first dirty flag is checked here to decide on a full RebuildDrawData.
                if(annot.m_aIsDrawDataDirty[0])
                {
                    annot.RebuildDrawData();
                }
                // Clipping is cleared before each annotation, so neither crosshair nor annotation
                // parts are cut by an earlier clip rectangle.
                m_rd.SetClipRect(RectangleRD.Empty);

                // Crosshairs exist only for annotations that target axis values, and a Off setting
                // skips them entirely.
                if (annot.m_eTargetCrosshair != TargetCrossHair.Off && annot.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                {
                    if (annot.m_ddTargetProjection == null)
                    {
                        annot.RebuildTargetCrosshairDrawData();
                    }

                    // On always draws the crosshair. Auto draws it only during interaction: when
                    // hovered while m_bSelected is set (&& binds tighter than ||), or when
                    // dragging, selected or released.
                    if (annot.m_eTargetCrosshair == TargetCrossHair.On ||
                        (annot.m_eTargetCrosshair == TargetCrossHair.Auto &&
                        (annot.m_bSelected && annot.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                        annot.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                        annot.m_interactionState == UserInteractiveObject.InteractionState.Selected ||
                        annot.m_interactionState == UserInteractiveObject.InteractionState.Release)))
                    {
                        // The crosshair is drawn with the camera's combined view-projection
                        // matrix, identity world transform and Z testing, inside the view's margin
                        // area.
                        RectangleRD rectView = view3D.m_rectfMarginArea;
                        view3D.UpdateAspectRatio();
                        m_rd.PrepareFor3D(false);

                        m_rd.SetViewAndProjectionMatrix( view3D.m_camera.m_viewAndProjMtx );
                        m_rd.SetTransform( TransformState.World, Matrix.Identity );

                        m_rd.SetRenderState(RenderState.ZEnable, true);
                        m_rd.SetViewPort(rectView);
                        m_rd.DrawWithDrawData(annot.m_ddTargetProjection);

                        // The original viewport, aspect ratio and matrix are restored, and
                        // InitializeXYDraw switches back to 2D drawing so the annotation body that
                        // follows lands in screen coordinates.
                        m_rd.SetViewPort(rectOrigViewPort);
                        view3D.UpdateAspectRatio();
                        m_rd.SetViewAndProjectionMatrix( view3D.m_camera.m_viewAndProjMtx );
                        m_rd.InitializeXYDraw();
                    }
                }
                               
                // Draws the annotation's fill, border and nibs, and appends its text items to
                // listTexts instead of drawing them now.
                RenderNonViewXYAnnotationFillBorderTextAndNibs(annot, listTexts);
            }

            // Texts are drawn once all annotations have been processed, and the items are disposed
            // afterwards. Z testing is switched off at the end because the crosshair branch may
            // have turned it on.
            m_rd.DrawRotatedStringBatch(listTexts, false);
            listTexts.DisposeAllAndClear();
            m_rd.SetRenderState(RenderState.ZEnable, false);
        }

        /// <summary>
        /// Draws the axes of m_view3D using the camera of m_activeView3D. listTexts is always a
        /// new, non-null list that the caller must draw, since this method renders none of the
        /// texts.
        /// </summary>
        private void Draw3DAxes(out List<BatchTextDrawItem> listTexts)
        {
            // Unlike the annotation crosshair, the axes use separate view and projection
            // transforms taken from the active view's camera, with lighting off.
            m_rd.DisableLights();
            m_rd.SetTransform( TransformState.View, m_activeView3D.m_camera.m_viewMtx );
            m_rd.SetTransform( TransformState.Projection, m_activeView3D.m_camera.m_projectionMtx );

            // Culling is disabled so axis geometry shows regardless of triangle winding, and it is
            // set back to counterclockwise at the end.
            m_rd.SetRenderState(RenderState.CullMode, Cull.None);
            m_rd.SetMaterial(m_activeView3D.m_materialNone);

            List<BatchTextDrawItem> listAllTexts = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> listGridTexts = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> listTitleTexts = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> listNibTexts = new List<BatchTextDrawItem>();

            // All six axes follow the same pattern: a hidden axis is skipped, and any null output
            // from Draw3DAxis is simply left out of the groups.
            if (m_view3D.m_XAxisPrimary3D.m_bVisible)
            {
                List<BatchTextDrawItem> grids;
                BatchTextDrawItem title;
                List<BatchTextDrawItem> ticks_title;
                BatchTextDrawItem nibTitle;
                List<BatchTextDrawItem> nibTieckTexts;

                // Draw3DAxis renders the axis geometry and returns its texts as separate pieces:
                // grid labels, the axis title, tick texts, and the nib title and nib tick texts.
                Draw3DAxis(m_view3D.m_XAxisPrimary3D, out grids, out title, out ticks_title, out nibTitle, out nibTieckTexts);

                if (grids != null) listGridTexts.AddRange(grids);

                // Tick texts go into the title group ahead of the axis title itself.
                if (ticks_title != null) listTitleTexts.AddRange(ticks_title);
                if (title != null) listTitleTexts.Add(title);

                // Nib tick texts come before the nib title.
                if (nibTieckTexts != null) listNibTexts.AddRange(nibTieckTexts);
                if (nibTitle != null) listNibTexts.Add(nibTitle);
            }
                       
            if (m_view3D.m_XAxisSecondary3D.m_bVisible)
            {
                List<BatchTextDrawItem> grids;
                BatchTextDrawItem title;
                List<BatchTextDrawItem> ticks_title;
                BatchTextDrawItem nibTitle;
                List<BatchTextDrawItem> nibTieckTexts;

                Draw3DAxis(m_view3D.m_XAxisSecondary3D, out grids, out title, out ticks_title, out nibTitle, out nibTieckTexts);

                if (grids != null) listGridTexts.AddRange(grids);

                if (ticks_title != null) listTitleTexts.AddRange(ticks_title);
                if (title != null) listTitleTexts.Add(title);

                if (nibTieckTexts != null) listNibTexts.AddRange(nibTieckTexts);
                if (nibTitle != null) listNibTexts.Add(nibTitle);
            }
                    
            if (m_view3D.m_YAxisPrimary3D.m_bVisible)
            {
                List<BatchTextDrawItem> grids;
                BatchTextDrawItem title;
                List<BatchTextDrawItem> ticks_title;
                BatchTextDrawItem nibTitle;
                List<BatchTextDrawItem> nibTieckTexts;

                Draw3DAxis(m_view3D.m_YAxisPrimary3D, out grids, out title, out ticks_title, out nibTitle, out nibTieckTexts);

                if (grids != null) listGridTexts.AddRange(grids);

                if (ticks_title != null) listTitleTexts.AddRange(ticks_title);
                if (title != null) listTitleTexts.Add(title);

                if (nibTieckTexts != null) listNibTexts.AddRange(nibTieckTexts);
                if (nibTitle != null) listNibTexts.Add(nibTitle);
            }

            if (m_view3D.m_YAxisSecondary3D.m_bVisible)
            {
                List<BatchTextDrawItem> grids;
                BatchTextDrawItem title;
                List<BatchTextDrawItem> ticks_title;
                BatchTextDrawItem nibTitle;
                List<BatchTextDrawItem> nibTieckTexts;

                Draw3DAxis(m_view3D.m_YAxisSecondary3D, out grids, out title, out ticks_title, out nibTitle, out nibTieckTexts);

                if (grids != null) listGridTexts.AddRange(grids);

                if (ticks_title != null) listTitleTexts.AddRange(ticks_title);
                if (title != null) listTitleTexts.Add(title);

                if (nibTieckTexts != null) listNibTexts.AddRange(nibTieckTexts);
                if (nibTitle != null) listNibTexts.Add(nibTitle);
            }

            if (m_view3D.m_ZAxisPrimary3D.m_bVisible)
            {
                List<BatchTextDrawItem> grids;
                BatchTextDrawItem title;
                List<BatchTextDrawItem> ticks_title;
                BatchTextDrawItem nibTitle;
                List<BatchTextDrawItem> nibTieckTexts;

                Draw3DAxis(m_view3D.m_ZAxisPrimary3D, out grids, out title, out ticks_title, out nibTitle, out nibTieckTexts);

                if (grids != null) listGridTexts.AddRange(grids);

                if (ticks_title != null) listTitleTexts.AddRange(ticks_title);
                if (title != null) listTitleTexts.Add(title);

                if (nibTieckTexts != null) listNibTexts.AddRange(nibTieckTexts);
                if (nibTitle != null) listNibTexts.Add(nibTitle);
            }

            if (m_view3D.m_ZAxisSecondary3D.m_bVisible)
            {
                List<BatchTextDrawItem> grids;
                BatchTextDrawItem title;
                List<BatchTextDrawItem> ticks_title;
                BatchTextDrawItem nibTitle;
                List<BatchTextDrawItem> nibTieckTexts;

                Draw3DAxis(m_view3D.m_ZAxisSecondary3D, out grids, out title, out ticks_title, out nibTitle, out nibTieckTexts);
                
                if (grids != null) listGridTexts.AddRange(grids);

                if (ticks_title != null) listTitleTexts.AddRange(ticks_title);
                if (title != null) listTitleTexts.Add(title);

                if (nibTieckTexts != null) listNibTexts.AddRange(nibTieckTexts);
                if (nibTitle != null) listNibTexts.Add(nibTitle);
            }

            // The groups are joined across all axes, grids first, then titles, then nibs. For
            // example, with X and Y visible the order is X grids, Y grids, X titles, Y titles, X
            // nibs, Y nibs.
            if (listGridTexts != null)
                listAllTexts.AddRange(listGridTexts);
            if (listTitleTexts != null)
                listAllTexts.AddRange(listTitleTexts);
            if (listNibTexts != null)
                listAllTexts.AddRange(listNibTexts);

            listTexts = listAllTexts;
            // Lights stay disabled after this call, and only the cull mode is restored.
            m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
        }
        #endregion
    }
}
