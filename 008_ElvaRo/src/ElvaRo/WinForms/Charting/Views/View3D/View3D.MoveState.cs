// View3D's zoom and point-move state: View3D's code reads these fields under scrambled names (natxr; the others are
// View3D.cs's m_rayRayCastingStart ... m_vec3InteractionStart).
// (The face-plane tests are View3D.PanAndZoom.cs's RayZoomPlaneIntersectionZ3D/Y3D/X3D.)
using System;
using SharpDX;
using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D
    {
        // The zoom and point-move fields (m_rayMouseDown ... m_pointIntersectStartW) are View3D.cs's m_rayRayCastingStart
        // ... m_vec3InteractionStart (same order and types); only m_movePointLast is declared here.
        [NonSerialized]
        internal PointDouble3D m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);

        // natxj, natxk, natxl: the zoom box draw data and its style (m_ddZoomBox, m_ddZoomBoxEdge,
        // m_eZoomBoxStyle), set and read by View3D.DeviceButtons/PanAndZoom and LanneRen.Scene3D.
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData natxj;
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData natxk;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ZoomBoxStyle natxl;
        // natyd: the camera-target marker's draw data (m_ddCamTargetPoint), cleared by View3D.ScreenCoords on camera and dimension
        // changes and built by LanneRen.Scene3D's target-point drawing.
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData natyd;
        // natol: the reason handed to the last FreeDrawData (m_freeDrawDataReason), set by View3D.ScreenCoords's dgnec
        // (FreeDrawData(reason)) and passed on to the annotations and the data cursor.
        [NonSerialized]
        internal ElvaRo.Common.InternalEnums.FreeDrawDataReason natol;
        // natxx: the frame-box node (m_frameBoxObject), freed by View3D.ScreenCoords, re-set and marked dirty by View3D.PanAndZoom, created by
        // View3D.cs/View3D.HitTestAndWheel (there named m_frameBox / m_3dClickTestRoutine).
        [NonSerialized]
        internal ElvaRo.WinForms.Charting.Components.ViewFrameBox natxx;
        // read by View3D.HitTestAndWheel's WheelScrolled; a "wheel already handled" flag that WheelScrolled never tests, so false
        [NonSerialized] internal bool m_mouseWheelEventHandled = false;

        // Called by Dispose(bool) (View3D.cs): the cursor's items go through DataCursor.FreeResources
        // (DisposeDataCursorItems; DataCursorSmith.FreeResources has its body).
        private void ReleaseUnmanagedResources(bool disposing)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeResources(disposing);
            }
        }
        // CompareObjectDistances: the nearest-first order ViewPie3D sorts its ray-cast hits in
        // (CompareMousedObjectsNearestHitInfo).
        internal static int CompareObjectDistances(ElvaRo.WinForms.Charting.Views.ViewPie3D.ObjectDistance first, ElvaRo.WinForms.Charting.Views.ViewPie3D.ObjectDistance second)
        {
            if (first.m_distanceToCameraPoint < second.m_distanceToCameraPoint)
                return -1;
            if (first.m_distanceToCameraPoint == second.m_distanceToCameraPoint)
                return 0;
            return 1;
        }
        // Set by the wall setters after a wall is replaced and read nowhere.
        [NonSerialized]
        internal bool m_bForcePreRenderComplete;

        // dgnex: the frame-box draw of the 3D pass (LanneRen.Scene3D RefreshView3D): DrawFrameBox under the caller's name, on the frame-box node
        // natxx (ViewFrameBox = m_frameBoxObject) and default material (m_materialDefault = m_materialNone); the chart's
        // SuppressLightningFromEffect(true/false) around the draw is written inline (its body: the effect's "SpecularEnabled" value while an
        // effect is loaded).
        internal void dgnex()
        {
            if (m_Chart == null)
                return;
            // A missing frame box node means the view is used after disposal, so this throws instead of drawing nothing.
            if (natxx == null)
                throw new Exception("using null object that should be always usable. Using disposed object?");
            ElvaRo.RenderingEngine.IRenderingEngine rd = m_Chart.m_rd;
            if (rd == null)
                return;
            rd.DisableLights();
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
            rd.SetMaterial(m_materialDefault);
            rd.EnableAntiAlias(true);
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, ElvaRo.RenderingDefinitions.BlendOperation.Add);
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
            rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, false);
            if (rd.CurrentEffectLoaded())
                rd.CurrentEffectSetValue("SpecularEnabled", false);
            natxx.Draw(rd);
            if (rd.CurrentEffectLoaded())
                rd.CurrentEffectSetValue("SpecularEnabled", true);
        }

        // The frame box edges as one hairline draw data (MakeBoxBordersDrawData): the two faces 0-3 and 4-7, then the four joining
        // edges.
        internal ElvaRo.RenderingEngine.DrawData MakeBoxBordersDrawData(ElvaRo.RenderingDefinitions.RectFloat3D rect, int color)
        {
            ElvaRo.RenderingDefinitions.PointFloat3D[] corners = rect.Corners;
            Vector3[] c = new Vector3[8];
            for (int i = 0; i < corners.Length; i++)
                c[i] = new Vector3(corners[i].X, corners[i].Y, corners[i].Z);
            Vector3[] vertex = new[] { c[0], c[1], c[1], c[2], c[2], c[3], c[3], c[0], c[4], c[5], c[5], c[6], c[6], c[7], c[7], c[4], c[0], c[4], c[1], c[5], c[2], c[6], c[3], c[7] };
            return m_Chart.m_rd.MakeLineDrawData3D(vertex, true, 1F, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1,
                ElvaRo.RenderingDefinitions.LineAntialias.Normal, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(color), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded);
        }

        // dgnew: the device-texture release that the chart's device reset calls (LanneRen.HintsAndNotices Dispose3DSeriesGpuResources):
        // FreeAllDeviceRelatedTextures under the caller's name (DisposeTexture = BitmapFill/BitmapFill3D.ReleaseImage,
        // Fill.FreeDrawData = Fill.DisposeBrushes; RectangleFill holds its image as bits, not as a device texture, so the rectangle
        // step has nothing to free).
        internal void dgnew()
        {
            foreach (Axes.Axis3DBase axis in new Axes.Axis3DBase[] { m_XAxisPrimary3D, m_XAxisSecondary3D, m_YAxisPrimary3D, m_YAxisSecondary3D, m_ZAxisPrimary3D, m_ZAxisSecondary3D })
            {
                if (axis != null && axis.m_title != null && axis.m_title.m_fill != null)
                {
                    if (axis.m_title.m_fill.m_bitmapFill != null)
                        axis.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    // Fill draw data is freed whether or not a bitmap fill exists.
                    axis.m_title.m_fill.DisposeBrushes();
                }
            }
            if (m_listAnnotations != null)
            {
                foreach (Annotations.Annotation3D annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null)
                    {
                        if (annotation.m_fill.m_bitmapFill != null)
                            annotation.m_fill.m_bitmapFill.ReleaseImage();
                        annotation.m_fill.DisposeBrushes();
                    }
                }
            }
            // A disposed view has no lists.
            foreach (Series3D.SurfaceSeries3DBase surface in System.Linq.Enumerable.Concat(m_listSurfaceGridSeries3D ?? System.Linq.Enumerable.Empty<Series3D.SurfaceSeries3DBase>(),
                m_listSurfaceMeshSeries3D ?? System.Linq.Enumerable.Empty<Series3D.SurfaceSeries3DBase>()))
            {
                if (surface.m_bitmapFill != null)
                    surface.m_bitmapFill.ReleaseImage();
            }
            // Mesh textures are released only while the chart reference is valid.
            if (ChartExtensions.IsValid(m_Chart, false) && m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in m_listMeshModels)
                {
                    if (meshModel.m_mesh != null)
                        meshModel.m_mesh.DisposeTextures();
                }
            }
        }
    }
}
