/*
 * Computes tick and picking geometry for the 3D view and issues its draw calls through the render
 * device m_rd. Minor axis divisions are derived from major tick positions, and a pick ray is built
 * from a screen point and the camera matrices. Walls are sorted back to front by camera distance,
 * and volume models, walls, grid lines and 3D series are drawn. The drawing methods share m_rd,
 * the camera in m_view3D, the cached view and projection matrices, and the clipping and
 * OIT-blending flags. Render3DSeries changes render states for each series and puts z-buffering
 * back on after each one. Palette steps are written into the current effect as indexed variables.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using static ElvaRo.WPF.ChartingMVVM.Views.View2D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ChartNode = ElvaRo.WPF.ChartingMVVM.ChartNode;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods

        // Creates a set of minor divisions from a given set of major tick locations.
        private double[] CreateMinorDivisions(double[] majorValues, Axis3DBase axis)
        {
            // A null major array yields an empty result rather than an exception.
            if (majorValues == null)
            {
                return new double[0];
            }
            // First we must take a closer look at our value array. It can be any
            // length starting from 0 items. We can't assume that there are at least
            // a couple of major divisions.
            int majorCount = majorValues.Length;
            // Steps come from neighbouring majors, so at least two are needed; zero or one major
            // value gives an empty array.
            if (majorCount < 2)
            {
                return new double[0];
            }
            // Room for the minors in every gap plus one gap's worth on each outer side. For
            // example, 3 majors with 5 minor divisions give 2*5 + 2*5 = 20 slots.
            int capacity = (majorCount - 1) * axis.m_iMinorDivCount + 2 * axis.m_iMinorDivCount;
            double[] minorValues = new double[capacity];
            int count = 0;
            double value;
            double step = 0.0;
            double start;
            int firstMinor;
            firstMinor = 0;
            // When major ticks are visible, index 0 of each gap is skipped so no minor lands on a
            // major position. With firstMinor 0 the major value itself is also written as a minor.
            if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
            {
                firstMinor = 1;
            }
            // Between the major divisions
            for (int i = 0; i < majorCount - 1; i++)
            {
                start = majorValues[i];
                // Linear split of the gap. For majors 0 and 10 with 5 divisions the step is 2,
                // giving 2, 4, 6, 8 when firstMinor is 1.
                step = (majorValues[i+1] - start) / axis.m_iMinorDivCount;
                for (int j = firstMinor; j < axis.m_iMinorDivCount; j++)
                {
                    value = start + j * step;
                    minorValues[count] = value;
                    count++;
                }
            }
            // The part before the first major division
            if (axis.m_scaleType == ScaleType.Logarithmic)
                step = majorValues[0] / axis.m_iMinorDivCount;	// Division after the first major division
            else
                step = (majorValues[1] - majorValues[0]) / axis.m_iMinorDivCount;	// Division after the first major division
            // Walks downward from the first major for a full gap of divisions. Values below
            // m_dMinimum are dropped, so count may stay below capacity. In the logarithmic case
            // with first major 10 and 5 divisions the step is 2, giving 8, 6, 4, 2, 0 before the
            // minimum filter.
            for (int k = 0; k < axis.m_iMinorDivCount; k++)
            {
                // The first candidate is one step below the first major, so the first major is
                // never repeated here, whatever firstMinor is.
                value = majorValues[0] - step - k * step;
                if (value >= axis.m_dMinimum)
                {
                    minorValues[count] = value;
                    count++;
                }
            }
            // The part after the last major division
            if (axis.m_scaleType == ScaleType.Logarithmic)
                step = majorValues[majorCount - 1] * axis.m_dLogBase / axis.m_iMinorDivCount;	// Division before the last major division
            else
                step = (majorValues[majorCount - 1] - majorValues[majorCount - 2]) / axis.m_iMinorDivCount;	// Division before the last major division
            // Walks upward from the last major and keeps only values up to m_dMaximum. In the
            // logarithmic case, a last major of 100 with log base 10 and 5 divisions gives a step
            // of 200, so 300, 500, 700 and 900 are candidates.
            for (int n = firstMinor; n < axis.m_iMinorDivCount; n++)
            {
                value = majorValues[majorCount - 1] + n * step;
                if (value <= axis.m_dMaximum)
                {
                    minorValues[count] = value;
                    count++;
                }
            }
            // Trim the array to the number of values written.
            if (count < capacity * 2)
            {
                // Shrinks the array to the values actually written. Slots left by values filtered
                // out at either end are not returned.
                Array.Resize(ref minorValues, count);
            }

            return minorValues;
        }
        

        /// <summary>
        /// Builds a world-space ray through a point given in pixels relative to the plot area
        /// inside the margins.
        /// </summary>
        internal Ray CreatePickRay(Vector2 screenPoint, Matrix view, Matrix projection)
        {
            // Plot area size, used to scale the point into the -1..1 range.
            float width = this.m_iClientSizeW - this.m_iMarginLeft - this.m_iMarginRight;
            float height = this.m_iClientSizeH - this.m_iMarginTop - this.m_iMarginBottom;
            // normalized device coordinates
            float scaleX = projection[0, 0];
            float scaleY = projection[1, 1];
            // Maps x from 0..width to -1..1 and flips y so up is positive. Dividing by the
            // projection's diagonal scale gives a view-space direction at depth 1. A point at the
            // exact centre gives x = y = 0, a ray straight down the view axis.
            float x = (2.0f * screenPoint.X / width - 1.0f) / scaleX;
            float y = (-2.0f * screenPoint.Y / height + 1.0f) / scaleY;

            Vector3 origin = default(Vector3);
            Vector3 direction = default(Vector3);
            Vector3 eyeOrigin = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3 eyeDirection = new Vector3(x, y, 1.0f);
            // The inverse view takes eye-space values back to world space. The origin is
            // transformed as a point, giving the camera position. The direction is transformed as
            // a normal, so only rotation applies.
            Matrix inverseView = Matrix.Invert(view);
            Vector3.TransformCoordinate(ref eyeOrigin, ref inverseView, out origin);
            direction = Vector3.TransformNormal(eyeDirection, inverseView);
            // Normalized so that distances along the ray are in world units.
            direction.Normalize();
            return new Ray(origin, direction);
        }

        /// <summary>
        /// Returns the walls that pass the hide test, ordered farthest first so nearer walls are
        /// drawn over farther ones.
        /// </summary>
        private List<WallBase> SortWalls(List<WallBase> walls, float rotation)
        {
            Vector3 eye = this.m_view3D.m_camera.relativeViewPos;

            // Distances are written into each wall's m_vDistanceCamera before filtering. That
            // field is the sort key, so this must run before the sort.
            for (int i = 0; i < walls.Count; i++)
            {
                m_rd.CalculateWallDistance(walls[i].m_drWallMesh, ref eye, ref walls[i].m_vDistanceCamera);
            }

            List<WallBase> toRender = new List<WallBase>();
            for (int i = 0; i < walls.Count; i++)
            {
                // Walls whose WallHideTest returns true for the current eye position are left out
                // of the result.
                if (!walls[i].WallHideTest(eye))
                {
                    toRender.Add(walls[i]);
                }
            }


            Comparison<WallBase> comparison = new Comparison<WallBase>(CompareWallDistance);
            toRender.Sort(comparison);
            return toRender;
        }

        /// <summary>
        /// Descending comparison: a larger distance sorts first. For distances 5 and 3, the wall at
        /// 5 comes before the wall at 3.
        /// </summary>
        private static int CompareWallDistance(WallBase first, WallBase second)
        {
            if (first.m_vDistanceCamera > second.m_vDistanceCamera)
                return -1;
            if (first.m_vDistanceCamera == second.m_vDistanceCamera)
                return 0;
            return 1;
        }

        /// <summary>
        /// Draws all volume model series. It rebuilds those that need it and refreshes the camera
        /// transforms only when they changed.
        /// </summary>
        private void RenderVolumeModels()
        {
            List<VolumeModel> models = this.m_view3D.GetAllVolumeModelSeries();
            int renderableCount = 0;
            bool modelsUpdated = false;

            foreach (VolumeModel model in models)
            {
                if (model.m_bVisible)
                {
                    // A model counts as highlighted when it is the object under the mouse and its
                    // highlight mode is not None.
                    bool highlighted = this.m_view3D.m_mousedObject.Item == model && model.m_mouseHighlight != Highlight.None;
                    // The original darkness is kept so it can be put back after a highlighted
                    // rebuild.
                    PointRGB darkness = model.Darkness;
                    if (highlighted)
                    {
                        // Each channel is lowered by 0.1 while highlighted. For example, darkness
                        // 0.5 becomes 0.4.
                        model.Darkness = new PointRGB(darkness.R - 0.1f, darkness.G - 0.1f, darkness.B - 0.1f);
                    }
                    // Rebuilds when the model is flagged dirty or has no volume (m_shader) yet.
                    if (model.m_modelMatrixOutOfDate || model.m_shader == null)
                    {
                        modelsUpdated = true;
                        model.SetSubNodeOwners(this.m_view3D);
                        // Rebuilds the volume data. Owners are set first so the model is attached
                        // to the 3D view during the rebuild.
                        model.HandleImageData();

                        // After the rebuild, the temporary darkened value is disposed and the
                        // saved one is assigned back.
                        if (highlighted)
                        {
                            if (model.Darkness != null)
                            {
                                model.Darkness.Dispose();
                            }
                            model.Darkness = darkness;
                        }
                    }
                    // Only visible models that have a shader after any rebuild are counted.
                    if (model.m_shader != null)
                    {
                        renderableCount++;
                    }
                }
            }
            // When no visible model has a shader, lighting and transforms are not touched.
            if (renderableCount > 0)
            {
                bool forceUpdate = modelsUpdated;
                m_rd.SetLighting(amxrn(this.m_view3D), this.m_view3D.m_camera.relativeViewPos);

                // View and projection are sent to the device only when they differ from the last
                // values sent. A change forces every volume to redraw, and so does any rebuild in
                // this pass.
                if (this.m_view3D.m_camera.matView != this.m_oldView ||
                     this.m_view3D.m_camera.matProjection != this.m_oldProjection)
                {
                    m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                    m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                    m_oldView = m_view3D.m_camera.matView;
                    m_oldProjection = m_view3D.m_camera.matProjection;
                    forceUpdate = true;
                }

                foreach (VolumeModel model in models)
                {
                    m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, model.m_modelMatrix);
                    m_rd.DrawVolume(model.m_shader, forceUpdate);
                }
                // Resets the world transform to identity so later drawing is not placed by the
                // last model's matrix.
                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
            }
        }

        /// <summary>
        /// Draws a visible wall's surface mesh. Owner assignment and the resource rebuild happen
        /// first, as needed.
        /// </summary>
        private void RenderWall(WallBase wall)
        {
            if (wall.m_bVisible)
            {
                if (wall.m_owner == null)
                {
                    wall.SetSubNodeOwners(this.m_view3D);
                }
                if (wall.m_bRecalculateRequired)
                {
                    wall.Resources_Rebuild();
                }

                m_rd.SetMaterial(wall.m_material.m_material);
                m_rd.DrawWith3DDrawData(wall.m_drWallMesh);
            }
        }

        /// <summary>
        /// Draws a visible wall's grid lines after the same owner and rebuild checks used by
        /// RenderWall.
        /// </summary>
        private void RenderWallGridLines(WallBase wall)
        {
            if (!wall.m_bVisible)
            {
                return;
            }
            if (wall.m_owner == null)
            {
                wall.SetSubNodeOwners(this.m_view3D);
            }
            if (wall.m_bRecalculateRequired)
            {
                wall.Resources_Rebuild();
            }

            // Each of the four grids is optional and skipped when null. Minor grids are issued
            // before major ones.
            if (wall.m_drWallXMinorGrid != null)
                m_rd.DrawWith3DDrawData(wall.m_drWallXMinorGrid);
            if (wall.m_drWallYMinorGrid != null)
                m_rd.DrawWith3DDrawData(wall.m_drWallYMinorGrid);
            if (wall.m_drWallXMajorGrid != null)
                m_rd.DrawWith3DDrawData(wall.m_drWallXMajorGrid);
            if (wall.m_drWallYMajorGrid != null)
                m_rd.DrawWith3DDrawData(wall.m_drWallYMajorGrid);
        }

        /// <summary>
        /// Writes a value-range palette into the current effect. A null palette leaves the effect
        /// unchanged.
        /// </summary>
        private void SetPaletteParameters(ValueRangePalette palette)
        {
            if (palette == null)
            {
                return;
            }
            int itemCount = 0;
            // A missing m_listSteps counts as zero steps. When the rblhf count differs from it,
            // palette.rblhk() is called before rblhf is read.
            if (palette.rblhf.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
            {
                palette.rblhk();
            }

            var stepCount = palette.rblhf.Count;
            for (int i = 0; i < stepCount; i++)
            {
                // Effect variable names carry the step index and an "i" suffix. Step 2, for
                // example, sets "fMax2i" and "Col2i".
                m_rd.CurrentEffectSetValue("fMax" + i.ToString() + "i", (float)palette.rblhf[i].m_dMaxValue);
                m_rd.CurrentEffectSetValue("Col" + i.ToString() + "i", ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(palette.rblhf[i].m_color));
                itemCount++;
            }
            // iNumItems always equals the number of steps just written.
            m_rd.CurrentEffectSetValue("iNumItems", itemCount);
            m_rd.CurrentEffectCommitChanges();
        }

        /// <summary>
        /// Writes the palette into "w"-suffixed effect variables for wireframes or dots coloured by
        /// Y or by value. Other series types and styles set nothing.
        /// </summary>
        private void SetWireframePaletteParameters(SurfaceSeries3DBase series)
        {
            int itemCount = 0;
            bool paletted = false;
            // Waterfall series offer only the two wireframe variants. Grid and mesh surfaces also
            // accept the dot variants.
            if (series is WaterfallSeries3D)
            {
                WaterfallWireframeType wireframeType = ((WaterfallSeries3D)series).m_wireframeStyle;
                if (wireframeType == WaterfallWireframeType.WireframePalettedByY
                    || wireframeType == WaterfallWireframeType.WireframePalettedByValue)
                {
                    paletted = true;
                }
            }
            else if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wireframeType = ((SurfaceGridSeries3D)series).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.DotsPalettedByY
                    || wireframeType == SurfaceWireframeType3D.WireframePalettedByY
                    || wireframeType == SurfaceWireframeType3D.DotsPalettedByValue
                    || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
                {
                    paletted = true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wireframeType = ((SurfaceMeshSeries3D)series).m_wireframeType;
                if (wireframeType == SurfaceWireframeType3D.DotsPalettedByY
                    || wireframeType == SurfaceWireframeType3D.WireframePalettedByY
                    || wireframeType == SurfaceWireframeType3D.DotsPalettedByValue
                    || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
                {
                    paletted = true;
                }
            }
            if (paletted)
            {
                int stepCount = series.m_palette.rblhf.Count;
                for (int i = 0; i < stepCount; i++)
                {
                    // Step 0 of the series palette, for example, becomes "fMax0w" and "Col0w".
                    m_rd.CurrentEffectSetValue("fMax" + i.ToString() + "w", (float)series.m_palette.rblhf[i].m_dMaxValue);
                    m_rd.CurrentEffectSetValue("Col" + i.ToString() + "w", ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_palette.rblhf[i].m_color));
                    itemCount++;
                }
                m_rd.CurrentEffectSetValue("iNumItemsWireframe", itemCount);
            }
        }

        /// <summary>
        /// Draws every 3D series and collects their text items into renderers. The effect
        /// parameters are passed on to point-line drawing and to effect loading.
        /// </summary>
        private void Render3DSeries(out List<BatchTextDrawItem> renderers,
            int effectParam1, int effectParam2, int effectParam3)
        {
			System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D> series3D = m_view3D.GetAll3DSeries();
			renderers = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			ElvaRo.WPF.BindableCharting.RDLight3DList rdLightList = amxrn(m_view3D);
			// Depth testing and additive blending are set before the loop so the first series
			// starts from a known state.
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);
			foreach (ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D s3d in series3D)
			{
				s3d.SetSubNodeOwners(m_view3D);
				// Lighting is set again for each series because the draw of the previous series
				// may have changed device state.
				m_rd.SetLighting(rdLightList, m_view3D.m_camera.relativeViewPos);

				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
				if (s3d is ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D)
				{
					// With axis-range clipping on, face culling is turned off for point-line
					// drawing and set back to counterclockwise right after.
					if (m_bClipDrawingOnAxesRange)
					{
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
					}

					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);

					amxrs(false);

					System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTitles = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
					DrawPointLineSeries3D((s3d as ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D), out listTitles, effectParam1, effectParam2, effectParam3);
					renderers.AddRange(listTitles);

					if (m_bClipDrawingOnAxesRange)
					{
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
					}
				}
				else if (s3d is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase)
				{
					// The basic effect is loaded once, on the first surface series that finds no
					// current effect. Later surface series reuse it.
					if (m_rd.CurrentEffectLoaded() == false)
					{
						m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, effectParam1, effectParam2, effectParam3, 0));
						if (m_rd.CurrentEffectLoaded())
						{
							m_rd.CurrentEffectSetTechnique("BasicEffect");
							m_rd.CurrentEffectSetValue("WorldViewProjection", m_view3D.m_camera.matViewProjection);
							m_rd.CurrentEffectSetValue("EyePosition", m_view3D.m_camera.relativeViewPos);
							m_rd.CurrentEffectSetValue("ShaderIndex", 0);
							//Clip planes
							m_rd.CurrentEffectSetValue("XMin", (float)-m_view3D.m_dimensions.m_dWidth / 2.0f);
							// Clip minima are the negative half sizes of the 3D box. A width of
							// 100, for example, gives XMin -50.
							m_rd.CurrentEffectSetValue("YMin", (float)-m_view3D.m_dimensions.m_dHeight / 2.0f);
							m_rd.CurrentEffectSetValue("ZMin", (float)-m_view3D.m_dimensions.m_dDepth / 2.0f);
							// Clipping in the shader follows m_bClipDrawingOnAxesRange as 1 or 0.
							m_rd.CurrentEffectSetValue("ClipEnable", m_bClipDrawingOnAxesRange == true ? 1 : 0);
							//Commit all changes
							m_rd.CurrentEffectCommitChanges();
							amxrr(m_view3D);
						}
					}

					System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTitles = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);

					// If the effect still failed to load, a message is reported and the camera
					// transforms are set directly on the device.
					if (!m_rd.CurrentEffectLoaded())
					{
						HandleChartMessage(MessageSeverity.Information, MessageType.ShaderModel3NotSupported, this, "Surface series can't be drawn with all visual effects.", "", false);
						m_rd.SetLighting(rdLightList, m_view3D.m_camera.relativeViewPos);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
					}

					ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase surfaceSeries = s3d as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase;
					// A surface may turn off depth testing. The depth state set after the branch
					// restores it for the next series.
					if (surfaceSeries.m_bDisableZTest)
					{
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
					}
					else
					{
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
					}
					amxrs(surfaceSeries.m_bSuppressLighting);
					RenderSurfaceSeries(surfaceSeries, out listTitles);

					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
					renderers.AddRange(listTitles);
				}

				// Restores depth testing and calls amxrs(false) after every series, so settings
				// from one series do not carry into the next.
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
				amxrs(false);
			}

			// Bar series require particular intervening logic, draw all in one function call.
			System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D> seriesWithBars = m_view3D.GetAllBar3DSeries();
			// Bar series are laid out and drawn together after all other series.
			if (seriesWithBars.Count > 0)
			{
				if (m_bClipDrawingOnAxesRange)
				{
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
				}

				UpdateBarSeriesLayout3D(seriesWithBars);
				DrawBarSeries3D(seriesWithBars);

				if (m_bClipDrawingOnAxesRange)
				{
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
				}
			}
		}

        /// <summary>
        /// Prepares a full-client target without the shader transparency approximation. It then
        /// sets blending with source factor One and destination factor InverseSourceAlpha for
        /// colour and alpha, so the result is source plus destination times (1 - source alpha).
        /// </summary>
        private void ResetRenderStates()
        {
			m_rd.PrepareRenderWithBlendOIT(
				new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH),
				false);
			m_rd.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
			m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
			m_rd.SetRenderState(RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);
			m_rd.SetRenderState(RenderState.BlendOperationAlpha, ElvaRo.RenderingDefinitions.BlendOperation.Add);
			m_rd.SetRenderState(RenderState.SourceBlend, ElvaRo.RenderingDefinitions.BlendOption.One);
			m_rd.SetRenderState(RenderState.SourceBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.One);
			m_rd.SetRenderState(RenderState.DestinationBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
			m_rd.SetRenderState(RenderState.DestinationBlend, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
		}

        /// <summary>
        /// Prepares the full-client target for one node. The shader transparency approximation is
        /// used only for a 3D series whose mode is ShaderApproximation.
        /// </summary>
        private void SetSeriesRenderTarget(ChartNode node)
        {
            RectangleRD bounds = new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH);
            bool transparencyApproximation = false;

            if (node is SeriesBase3D)
            {
                transparencyApproximation = ((SeriesBase3D)node).m_transparencyRenderMode
                    == TransparencyRenderMode.ShaderApproximation;
            }

            m_rd.PrepareRenderWithBlendOIT(bounds, transparencyApproximation);
            // The flag is combined with OR, so once any series used the approximation it stays
            // true; this method never clears it.
            m_bUsedOITBlending = m_bUsedOITBlending || transparencyApproximation;
        }

        #endregion
    }
}
