/*
 * Draws parts of the chart control's 3D scene through the shared renderer m_rd: two passes of
 * walls, the annotations of the active 3D view, and a gathered list of 3D axis lines.
 * RenderWalls3D splits walls by comparing each wall's nvjtg with the view's
 * m_fSeriesBoundingBoxClosestDistanceSq, so a caller can run it once with false and once with true
 * around other drawing. RenderAnnotations3D works on whichever view oapbh refers to, m_view3D or
 * m_viewPie3D, and only logs a warning for any other view. CreateAxisLines3D takes its matrices
 * from oapbh's camera but visits the axes of m_view3D, returns the lines without drawing them, and
 * leaves the depth-stencil state at DepthReadOnly.
 */
using LanneRen.DirectX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Charting3D.Bar3DChart;
using ElvaRo.WinForms.Charting.Legends;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting.Views.View3D;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Threading;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// With frontWalls false, walls whose nvjtg is at or beyond
        /// m_fSeriesBoundingBoxClosestDistanceSq are handled; with true, only those strictly
        /// closer. Because the tests are &lt; and &gt;=, each wall lands in exactly one of the two
        /// passes: with a threshold of 100, a wall at 100 goes to the false pass and one at 99.9 to
        /// the true pass.
        /// </summary>
        void RenderWalls3D(bool frontWalls)
        {
            // A null or empty wall list returns before any renderer state is touched, so the depth
            // state is left as it was.
            if (m_view3D.nvjrk == null || m_view3D.nvjrk.Count < 1)
            {
                return; //nothing to render
            }

            // The wall lines are built from the whole view whatever frontWalls is, and are passed
            // to m_rd.mcrog together with the camera's nvjor before any wall is handled.
            var walllines = qbtzd(m_view3D);

            m_rd.mcrog(walllines, m_view3D.m_camera.nvjor);
            // Depth testing is enabled only for the first loop and switched off again before the
            // second one.
            m_rd.mcrom(RDState.DepthStateEnabled, true);

            foreach (WallBase wb in m_view3D.nvjrk)
            {
                if (frontWalls)
                {
                    if (wb.nvjtg < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                    {
                        // Fully transparent walls are skipped in the first loop only; the second
                        // loop calls qbuaf for them as well.
                        if (!wb.m_bFullTransparent)
                        {
                            qbuae(wb);
                        }
                    }
                }
                else
                {
                    if (wb.nvjtg >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                    {
                        if (!wb.m_bFullTransparent)
                        {
                            qbuae(wb);
                        }
                    }
                }
            }
            m_rd.mcroh(m_view3D.nvjsv);
            // The second loop runs with depth testing off and the brush back color set to black.
            m_rd.mcrom(RDState.DepthStateEnabled, false);

            m_rd.mcrom(RDState.BrushBackColor, ColorRD.Black.vhurj());

            // Uses the same distance test as the first loop, so both loops select the same set of
            // walls.
            foreach (WallBase wb in m_view3D.nvjrk)
            {
                if (frontWalls)
                {
                    if (wb.nvjtg < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                    {
                        qbuaf(wb);
                    }
                }
                else
                {
                    if (wb.nvjtg >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                    {
                        qbuaf(wb);
                    }
                }
            }
            m_rd.mcric();
        }

        /// <summary>
        /// Collects the visible annotations of the active 3D view and updates each one. It draws
        /// the target crosshair lines where their conditions hold, then draws every collected
        /// annotation line in a single mcriv call and disposes them.
        /// </summary>
        void RenderAnnotations3D(RectangleRD viewport)
        {
            //main drawing method of annotations

            List<Annotation3DBase> annotations = new List<Annotation3DBase>();
            if (oapbh == m_view3D)
            {
                // A null annotation list counts as zero annotations, and null entries are skipped
                // both for the update and for the visibility check.
                int annotationCount = m_view3D.m_listAnnotations != null ? m_view3D.m_listAnnotations.Count : 0;
                for (int i = 0; i < annotationCount; i++)
                {
                    if (m_view3D.m_listAnnotations[i] != null)
                    {
                        // ysrit runs for every non-null annotation, visible or not, against the
                        // same view; visible ones get a second ysrit call in the loop below.
                        m_view3D.m_listAnnotations[i].ysrit(m_view3D);
                    }

                    if (m_view3D.m_listAnnotations[i] != null && m_view3D.m_listAnnotations[i].m_bVisible)
                    {
                        annotations.Add(m_view3D.m_listAnnotations[i]);
                    }
                }
            }
            else if (oapbh == m_viewPie3D)
            {
                int annotationCount = m_viewPie3D.m_listAnnotations != null ? m_viewPie3D.m_listAnnotations.Count : 0;
                for (int i = 0; i < annotationCount; i++)
                {
                    if (m_viewPie3D.m_listAnnotations[i] != null)
                    {
                        m_viewPie3D.m_listAnnotations[i].ysrit(m_viewPie3D);
                    }

                    if (m_viewPie3D.m_listAnnotations[i] != null && m_viewPie3D.m_listAnnotations[i].m_bVisible)
                    {
                        annotations.Add(m_viewPie3D.m_listAnnotations[i]);
                    }
                }
            }
            else
            {
                // Any other active view draws no annotations and only reports a warning carrying
                // the viewport.
                qbtwo(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, viewport, StringResources.pwimw(23608), null);
                return;
            }

            // At this point oapbh is one of the two 3D views, so this picks the same view whose
            // list was walked above.
            View3DBase activeView = oapbh != m_view3D ? m_viewPie3D : m_view3D;
            List<PrimitiveD> annotationLines = new List<PrimitiveD>();
            foreach (Annotation3DBase ann in annotations)
            {
                if (ann != null)
                {
                    ann.ysrit(activeView); //calculate dynamic values
                }
                // Clearing nvkwn for a selected annotation, or one whose crosshair is forced On,
                // lets the block below rebuild it through qdxod whenever that annotation's
                // crosshair is not Off and targets axis values.
                if (ann.ownerState == UserInteractiveObject.InteractionState.Selected || ann.m_eTargetCrosshair == TargetCrossHair.On)
                {
                    ann.nvkwn = null; // Update annotation anchor coordinates.
                }
                if (ann.nvkxq[0]) //dynamic update of annotation is needed
                {
                    ann.qdxob(); //update annotation rendering
                }
                m_rd.mcroc(RectangleRD.Empty); // Enable current view rendering
                // Crosshair lines exist only for annotations that target axis values; for any
                // other target coordinate system only qbtur runs.
                if (ann.m_eTargetCrosshair != TargetCrossHair.Off && ann.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
                {
                    if (ann.nvkwn == null)
                    {
                        ann.qdxod();
                    }
                    // Lines are drawn when the crosshair is On, or when it is Auto and the owner
                    // is hovered while visible, dragged, selected or released.
                    if (ann.m_eTargetCrosshair == TargetCrossHair.On || (ann.m_eTargetCrosshair == TargetCrossHair.Auto &&
                        ((ann.ownerVisible && ann.ownerState == UserInteractiveObject.InteractionState.IdleOver) ||
                        (ann.ownerState == UserInteractiveObject.InteractionState.Drag) ||
                        (ann.ownerState == UserInteractiveObject.InteractionState.Selected) ||
                        (ann.ownerState == UserInteractiveObject.InteractionState.Release))))
                    {
                        // Annotation target lines renderable only inside axis area, excluding end rectangle.
                        RectangleRD axisRect = activeView.nvjjd;//axis rectangle
                        activeView.kisok(); //update "last camera" values

                        m_rd.mcrns(false);
                        m_rd.mcrov(activeView.m_camera.nvjoz);
                        m_rd.mcrou(ShaderConstantIDs.matrixViewPort, Matrix.Identity);
                        m_rd.mcrom(RDState.ClipRectEnabled, true);
                        // Clipping is narrowed to the axis rectangle only for the mcrje call, then
                        // widened back to the full viewport, so later annotation drawing is
                        // clipped to the viewport again.
                        m_rd.mcrqf(axisRect);
                        m_rd.mcrje(ann.nvkwn);
                        m_rd.mcrqf(viewport);
                        activeView.kisok(); //restore "last camera" values
                        m_rd.mcrov(activeView.m_camera.nvjoz);

                        m_rd.mcrga();
                    }
                }

                // qbtur runs for every annotation whatever the crosshair outcome, and it receives
                // the shared annotationLines list that is drawn once after the loop.
                qbtur(ann, annotationLines);
            }

            m_rd.mcriv(annotationLines);

            // The primitives are disposed and the local list is cleared right after the single
            // draw, so nothing from this frame is kept.
            annotationLines.DisposeAllAndClear();
            // Clipping is switched off at the end even when no annotation turned it on.
            m_rd.mcrom(RDState.ClipRectEnabled, false);
        }

        /// <summary>
        /// Gathers lines for each visible 3D axis of m_view3D, primary and secondary X, Y and Z,
        /// six in all, into one list in a fixed order: billboard lines of every axis first, then
        /// the back group, then the front group. The single axisLabelFrontLine goes to the back
        /// group, and the single surround-planes line goes to the front group.
        /// </summary>
        void CreateAxisLines3D(out List<PrimitiveD> axisLines)
        {
            // The renderer is set up with oapbh's view matrices, nvjsv and the default
            // depth-stencil state before qbtzt runs for any axis.
            m_rd.mcric();
            m_rd.mcrou(ShaderConstantIDs.matrixView, oapbh.m_camera.nvjop);
            m_rd.mcrou(ShaderConstantIDs.matrixViewPure, oapbh.m_camera.nvjos);
            m_rd.mcrom(RDState.DepthStencilState, DepthStencilDesc.Default);
            m_rd.mcroh(oapbh.nvjsv);

            List<PrimitiveD> surroundPlanesLines = new List<PrimitiveD>();
            List<PrimitiveD> axisLabelsBackLines = new List<PrimitiveD>();
            List<PrimitiveD> axisLabelsFrontLines = new List<PrimitiveD>();
            List<PrimitiveD> axisLabelLine;
            List<PrimitiveD> axisLabelBackLines;
            PrimitiveD axisLabelFrontLine;
            List<PrimitiveD> xAxisBillboardLines;
            PrimitiveD xAxisSurroundPlanesLine;

            // Each block runs only for a visible axis, and any qbtzt output may be null, so it is
            // added only when it is not. The out variables are reused from axis to axis, and each
            // call must assign all of them.
            if (m_view3D.m_XAxisPrimary3D.m_bVisible)
            {
                qbtzt(m_view3D.m_XAxisPrimary3D, out xAxisBillboardLines, out axisLabelFrontLine, out axisLabelBackLines, out xAxisSurroundPlanesLine, out axisLabelLine);
                if (xAxisBillboardLines != null)
                {
                    surroundPlanesLines.AddRange(xAxisBillboardLines);
                }
                if (axisLabelBackLines != null)
                {
                    axisLabelsBackLines.AddRange(axisLabelBackLines);
                }
                if (axisLabelFrontLine != null)
                {
                    axisLabelsBackLines.Add(axisLabelFrontLine);
                }
                if (axisLabelLine != null)
                {
                    axisLabelsFrontLines.AddRange(axisLabelLine);
                }
                if (xAxisSurroundPlanesLine != null)
                {
                    axisLabelsFrontLines.Add(xAxisSurroundPlanesLine);
                }
            }
            if (m_view3D.m_XAxisSecondary3D.m_bVisible)
            {
                qbtzt(m_view3D.m_XAxisSecondary3D, out xAxisBillboardLines, out axisLabelFrontLine, out axisLabelBackLines, out xAxisSurroundPlanesLine, out axisLabelLine);
                if (xAxisBillboardLines != null)
                {
                    surroundPlanesLines.AddRange(xAxisBillboardLines);
                }
                if (axisLabelBackLines != null)
                {
                    axisLabelsBackLines.AddRange(axisLabelBackLines);
                }
                if (axisLabelFrontLine != null)
                {
                    axisLabelsBackLines.Add(axisLabelFrontLine);
                }
                if (axisLabelLine != null)
                {
                    axisLabelsFrontLines.AddRange(axisLabelLine);
                }
                if (xAxisSurroundPlanesLine != null)
                {
                    axisLabelsFrontLines.Add(xAxisSurroundPlanesLine);
                }
            }
            if (m_view3D.m_YAxisPrimary3D.m_bVisible)
            {
                qbtzt(m_view3D.m_YAxisPrimary3D, out xAxisBillboardLines, out axisLabelFrontLine, out axisLabelBackLines, out xAxisSurroundPlanesLine, out axisLabelLine);
                if (xAxisBillboardLines != null)
                {
                    surroundPlanesLines.AddRange(xAxisBillboardLines);
                }
                if (axisLabelBackLines != null)
                {
                    axisLabelsBackLines.AddRange(axisLabelBackLines);
                }
                if (axisLabelFrontLine != null)
                {
                    axisLabelsBackLines.Add(axisLabelFrontLine);
                }
                if (axisLabelLine != null)
                {
                    axisLabelsFrontLines.AddRange(axisLabelLine);
                }
                if (xAxisSurroundPlanesLine != null)
                {
                    axisLabelsFrontLines.Add(xAxisSurroundPlanesLine);
                }
            }
            if (m_view3D.m_YAxisSecondary3D.m_bVisible)
            {
                qbtzt(m_view3D.m_YAxisSecondary3D, out xAxisBillboardLines, out axisLabelFrontLine, out axisLabelBackLines, out xAxisSurroundPlanesLine, out axisLabelLine);
                if (xAxisBillboardLines != null)
                {
                    surroundPlanesLines.AddRange(xAxisBillboardLines);
                }
                if (axisLabelBackLines != null)
                {
                    axisLabelsBackLines.AddRange(axisLabelBackLines);
                }
                if (axisLabelFrontLine != null)
                {
                    axisLabelsBackLines.Add(axisLabelFrontLine);
                }
                if (axisLabelLine != null)
                {
                    axisLabelsFrontLines.AddRange(axisLabelLine);
                }
                if (xAxisSurroundPlanesLine != null)
                {
                    axisLabelsFrontLines.Add(xAxisSurroundPlanesLine);
                }
            }
            if (m_view3D.m_ZAxisPrimary3D.m_bVisible)
            {
                qbtzt(m_view3D.m_ZAxisPrimary3D, out xAxisBillboardLines, out axisLabelFrontLine, out axisLabelBackLines, out xAxisSurroundPlanesLine, out axisLabelLine);
                if (xAxisBillboardLines != null)
                {
                    surroundPlanesLines.AddRange(xAxisBillboardLines);
                }
                if (axisLabelBackLines != null)
                {
                    axisLabelsBackLines.AddRange(axisLabelBackLines);
                }
                if (axisLabelFrontLine != null)
                {
                    axisLabelsBackLines.Add(axisLabelFrontLine);
                }
                if (axisLabelLine != null)
                {
                    axisLabelsFrontLines.AddRange(axisLabelLine);
                }
                if (xAxisSurroundPlanesLine != null)
                {
                    axisLabelsFrontLines.Add(xAxisSurroundPlanesLine);
                }
            }
            if (m_view3D.m_ZAxisSecondary3D.m_bVisible)
            {
                qbtzt(m_view3D.m_ZAxisSecondary3D, out xAxisBillboardLines, out axisLabelFrontLine, out axisLabelBackLines, out xAxisSurroundPlanesLine, out axisLabelLine);
                if (xAxisBillboardLines != null)
                {
                    surroundPlanesLines.AddRange(xAxisBillboardLines);
                }
                if (axisLabelBackLines != null)
                {
                    axisLabelsBackLines.AddRange(axisLabelBackLines);
                }
                if (axisLabelFrontLine != null)
                {
                    axisLabelsBackLines.Add(axisLabelFrontLine);
                }
                if (axisLabelLine != null)
                {
                    axisLabelsFrontLines.AddRange(axisLabelLine);
                }
                if (xAxisSurroundPlanesLine != null)
                {
                    axisLabelsFrontLines.Add(xAxisSurroundPlanesLine);
                }
            }

            // The back group is appended before the front group, so front lines come later in the
            // returned list.
            if (axisLabelsBackLines != null)
            {
                surroundPlanesLines.AddRange(axisLabelsBackLines);
            }
            if (axisLabelsFrontLines != null)
            {
                surroundPlanesLines.AddRange(axisLabelsFrontLines);
            }

            // Nothing here draws or disposes the returned lines.
            axisLines = surroundPlanesLines;
            // The depth-stencil state is left at DepthReadOnly for whatever the caller draws next.
            m_rd.mcrom(RDState.DepthStencilState, DepthStencilDesc.DepthReadOnly);
        }
    }
}
