// Uncalled members of View3D.PanAndZoom.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// they are a rewrite on engine members declared nowhere (the 3D frame graphics natxx, SetClearColor, RenderStateKey, RenderingGroup3D, Graphic3D2DViewPosition). The README lists this file. ChartLocationResize (overrides a hook declared in no first commit that nothing calls; DrawDimensions, UpdateCameraDefaultDistance, UpdateCameraFov, DrawGraphicResize, DrawGraphicFrameSize declared nowhere) is here too.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using System.Reflection;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Refreshes cached fill and palette colours on axis titles, annotations, rectangles,
        /// surfaces and mesh models.
        /// </summary>
        internal void GetFrameGraphicStructures()
        {
            List<Axis3DBase> axisesToRecalculateGeometry = new List<Axis3DBase>();
            // Secondary axes may be null, so every entry is null-checked in the loop below.
            axisesToRecalculateGeometry.Add(m_XAxisPrimary3D);
            axisesToRecalculateGeometry.Add(m_XAxisSecondary3D);
            axisesToRecalculateGeometry.Add(m_YAxisPrimary3D);
            axisesToRecalculateGeometry.Add(m_YAxisSecondary3D);
            axisesToRecalculateGeometry.Add(m_ZAxisPrimary3D);
            axisesToRecalculateGeometry.Add(m_ZAxisSecondary3D);
            
            foreach (Axis3DBase axis in axisesToRecalculateGeometry)
            {
                if (axis != null && axis.m_title != null && axis.m_title.m_fill != null)
                {
                    if (axis.m_title.m_fill.m_bitmapFill != null)
                    {
                        // A bitmap fill's texture source is refreshed before the fill is reset by
                        // SetWhite.
                        axis.m_title.m_fill.m_bitmapFill.ReleaseImage();
                    }
                    axis.m_title.m_fill.DisposeBrushes();
                }
            }

            if (m_listAnnotations != null)
            {
                foreach (Annotation3D annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null)
                    {
                        if (annotation.m_fill.m_bitmapFill != null)
                        {
                            annotation.m_fill.m_bitmapFill.ReleaseImage();
                        }
                        annotation.m_fill.DisposeBrushes();
                    }
                }
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle3D in m_listRectangles)
                {
                    if (rectangle3D.m_rectangleFill != null)
                    {
                        rectangle3D.m_rectangleFill.UpdateFillColors();
                    }
                }
            }

            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                {
                    if (series.m_bitmapFill != null) series.m_bitmapFill.ReleaseImage();
                }
            }

            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
                {
                    if (series.m_bitmapFill != null) series.m_bitmapFill.ReleaseImage();
                }
            }

            // Mesh model material colours are updated only when mesh model rendering is in use.
            if (MeshModelHelper.IsUseMeshModelRendering(m_Chart, false) &&
                m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in m_listMeshModels)
                {
                    if (meshModel.m_mesh != null)
                    {
                        meshModel.m_mesh.m_meshModel.UpdateMaterialColors();
                    }
                }
            }
        }

        internal void DrawGraphic()
        {
            // A missing chart object or rendering engine skips the frame quietly. A missing natxx
            // instead throws, because there is nothing to draw.
            if (m_Chart == null)
                return;


            if (natxx == null)
                throw new Exception("Missing LanneRen 3D regular graphics!");

            RenderingEngine.IRenderingEngine rd = m_Chart.m_rd;
            if (rd == null)
                return;

            rd.SetClearColor();
            // Culling is off so that back faces are drawn as well.
            rd.SetRenderState(RenderStateKey.CullMode, CullingMode.None);
            rd.SetLighting(m_lighting);
            rd.SetDepthBufferRenderRS(true);
            rd.SetRenderState(RenderStateKey.TextureAddressU, TextureAddressMode.Clamp);
            rd.SetRenderState(RenderStateKey.TextureAddressV, TextureAddressMode.Clamp);
            // Textures in the scene are filtered linearly, while overlays use point filtering.
            rd.SetRenderState(RenderStateKey.TextureMinFilter, TextureFilter.Linear);
            rd.SetRenderState(RenderStateKey.TextureMagFilter, TextureFilter.Linear);
            rd.SetRenderState(RenderStateKey.OverlayMinFilter, TextureFilter.Point);
            rd.SetRenderState(RenderStateKey.OverlayMagFilter, TextureFilter.Point);
            rd.SetRenderState(RenderStateKey.FogEnabled, false);
            rd.SetRenderState(RenderStateKey.StencilEnabled, false);

            // Transparency is switched on only for natxx.Draw and switched off again afterwards.
            m_Chart.EnableTransparency(true);
            natxx.Draw(rd);
            m_Chart.EnableTransparency(false);
        }

        /// <summary>
        /// Builds a 12-edge wireframe of a box from eight corners, drawn as 1 px tubes in the given
        /// view back colour.
        /// </summary>
        internal RenderingGroup3D UpdateGraphics2DView3D(Graphic3D2DViewPosition position,int intViewBackColor)
        {

            ColorRD bgColor = ColorRD.FromArgb(intViewBackColor);

            PointFloat3D[] corners = position.Corners;
            // The array is fixed at eight, so Corners may hold at most eight points. Any missing
            // corners stay at the origin.
            SharpDX.Vector3[] cornerVertices = new SharpDX.Vector3[8];
            for (int i = 0; i < corners.Length; i++)
            {
                PointFloat3D corner = corners[i];
                cornerVertices[i] = new SharpDX.Vector3(corner.X, corner.Y, corner.Z);
            }

            // Vertices come in pairs, one edge per pair. Corners 0–3 and 4–7 each form a closed
            // face ring, and the last four pairs join each corner i to i+4.
            SharpDX.Vector3[] vertices = new SharpDX.Vector3[]
            {
                cornerVertices[0], cornerVertices[1],
                cornerVertices[1], cornerVertices[2],
                cornerVertices[2], cornerVertices[3],
                cornerVertices[3], cornerVertices[0],
                cornerVertices[4], cornerVertices[5],
                cornerVertices[5], cornerVertices[6],
                cornerVertices[6], cornerVertices[7],
                cornerVertices[7], cornerVertices[4],
                cornerVertices[0], cornerVertices[4],
                cornerVertices[1], cornerVertices[5],
                cornerVertices[2], cornerVertices[6],
                cornerVertices[3], cornerVertices[7]
            };

            return m_Chart.m_rd.GenerateTubes(vertices, true,
                1f, EnumGraphic3DSurfaceShape.Custom, EnumLineStyle.StipplePattern1, 1,
                EnumAntiAliasing.MaximumQuality, bgColor, EnumMeshType.Normal);
        }

        internal override void ChartLocationResize(int width, int height)
        {
            // The base resize runs first, then the dimensions are rebuilt, and only then are the
            // camera distance, field of view and graphic sizes updated.
            base.ChartLocationResize(width, height);
            DrawDimensions();

            UpdateCameraDefaultDistance(false);
            UpdateCameraFov();
            DrawGraphicResize();
            DrawGraphicFrameSize();
        }
    }
}
