/*
 * Draws the objects of the chart's 3D view (zoom box, user rectangles and polygons, walls and 3D
 * annotations) and passes the view's lights to the renderer and the current shader effect. Most
 * render methods follow one pattern: collect the visible items, return before touching render
 * state if there are none, set lighting from CreateLightList with the camera view and projection
 * on m_rd, and draw each item with its own world transform and material. At the end they restore
 * specular off, black ambient, the default material and a disabled auxiliary depth stencil, so the
 * next pass starts from a known state. Transparent items are sorted farthest-first from the
 * camera's relativeViewPos and drawn after opaque ones, so blending covers finished geometry.
 * CreateLightList and SetShaderLights each reset and recount the chart's enabled directional and
 * point light counters. RenderAnnotations3D works on m_view3D or m_viewPie3D, depending on which
 * of them lmtbs refers to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		private void RenderZoomBox3D()
		{
			// Returns without changing any render state when there is no 3D view or natxl is zero.
			if (m_view3D == null || m_view3D.natxl == 0)
			{
				return;
			}
			if (m_view3D.natxj != null)
			{
				RDLight3DList lightList = LightningChart.CreateLightList(m_view3D);
				// Lighting is rebuilt from the view's currently enabled lights and passed the
				// camera's relative view position.
				m_rd.SetLighting(lightList, m_view3D.m_camera.relativeViewPos);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
				// World is identity, so the zoom box draw data is placed only by the camera view
				// and projection.
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, SharpDX.Matrix.Identity);
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
				// Culling is off so every face of the zoom box is drawn whatever its winding; it
				// is set back to Counterclockwise at the end.
				m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
				// Only the diffuse colour is set; the other material colours keep their default
				// values.
				RenderingEngineBase.Material material = default(RenderingEngineBase.Material);
				material.m_diffuseColor = this.m_view3D.m_zoomPanOptions.m_colorZoomBoxRD;
				this.m_rd.SetMaterial(material);
				// A zoom box colour with alpha 0 skips natxj, but natxk is still drawn below.
				if (0 < this.m_view3D.m_zoomPanOptions.m_colorZoomBoxRD.A)
				{
					this.m_rd.DrawWith3DDrawData(this.m_view3D.natxj);
				}
				this.m_rd.DrawWith3DDrawData(this.m_view3D.natxk);
				// Restores the shared end state (specular off, black ambient, default material, no
				// aux depth stencil, counterclockwise culling) that the other 3D passes in this
				// file also leave.
				this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
				this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.ToArgb());
				this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
				this.m_rd.DisableAuxDepthStencilSurface();
				this.m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
			}
		}

		/// <summary>
		/// Draws a straight line from the origin along direction, with length half the view width:
		/// width 200 and direction (1,0,0) end the line at (100,0,0).
		/// </summary>
		private void RenderDirectionLine(ColorRD color, SharpDX.Vector3 direction)
		{
			float length = (float)(this.m_view3D.m_dimensions.m_dWidth / 2.0);
			SharpDX.Vector3[] points = new SharpDX.Vector3[]
			{
				default(SharpDX.Vector3),
				direction * length,
				default(SharpDX.Vector3),
				direction * length,
				default(SharpDX.Vector3),
				direction * length
			};
			// A 1-pixel hairline with a solid pattern and no antialiasing, in the given colour.
			DrawData line = this.m_rd.MakeLineDrawData3D(points, true, 1f, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, color, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
			this.m_rd.DrawWithDrawData(line);
			// The draw data is disposed right after drawing, so nothing is kept between calls.
			DrawData.Dispose(line);
		}

		/// <summary>
		/// Draws visible Rectangle3D objects in three groups: opaque ones first, then transparent
		/// ones farthest-first, then ignore-depth ones farthest-first with the z buffer off.
		/// </summary>
		private void RenderRectangles3D()
		{
			int count = 0;
			// Both lists are given room for every rectangle in the view, so adding never forces a
			// resize.
			List<Rectangle3D> transparentRectangles = new List<Rectangle3D>((this.m_view3D.m_listRectangles != null) ? this.m_view3D.m_listRectangles.Count : 0);
			List<Rectangle3D> rectangles = new List<Rectangle3D>((this.m_view3D.m_listRectangles != null) ? this.m_view3D.m_listRectangles.Count : 0);
			List<Rectangle3D> ignoreDepthRectangles = new List<Rectangle3D>();
			if (this.m_view3D.m_listRectangles != null)
			{
				foreach (Rectangle3D rectangle3D in this.m_view3D.m_listRectangles)
				{
					if (rectangle3D.m_bVisible)
					{
						// Ignore-depth takes precedence, so such a rectangle goes to that group
						// even if it is also transparent.
						if (rectangle3D.m_bIgnoreDepth)
						{
							ignoreDepthRectangles.Add(rectangle3D);
						}
						else if (rectangle3D.m_rectangleFill.m_material.DiffuseColor.A < 255 || rectangle3D.m_rectangleFill.m_iImageAlpha < 255)
						{
							// A rectangle counts as transparent when its diffuse alpha or its
							// image alpha is below 255. For example, diffuse alpha 255 with image
							// alpha 128 still lands here.
							transparentRectangles.Add(rectangle3D);
						}
						else
						{
							rectangles.Add(rectangle3D);
						}
						// Dirty rectangles are reparented to the view and rebuild their graphics
						// during this gathering pass, so m_model is current by the time the draw
						// loop reads it.
						if (rectangle3D.m_bDirty)
						{
							rectangle3D?.ChangeParentChartNode(this.m_view3D);
							rectangle3D.CreateGraphics();
						}
						// Only visible rectangles are counted. Hidden ones never rebuild graphics
						// and cannot keep the pass running.
						count++;
					}
				}
			}
			// With no visible rectangle, the method returns before setting lighting or any other
			// render state.
			if (count == 0)
			{
				return;
			}
			RDLight3DList lightList = LightningChart.CreateLightList(this.m_view3D);
			this.m_rd.SetLighting(lightList, this.m_view3D.m_camera.relativeViewPos);
			this.m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, this.m_view3D.m_camera.matView);
			this.m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, this.m_view3D.m_camera.matProjection);
			this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
			this.m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
			// Image textures repeat on all three axes and use linear filtering.
			this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, TextureAddress.Wrap);
			this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, TextureAddress.Wrap);
			this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressW, TextureAddress.Wrap);
			this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MinFilter, RenderingDefinitions.TextureFilter.Linear);
			this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MagFilter, RenderingDefinitions.TextureFilter.Linear);
			this.m_rd.EnableAntiAlias(true);
			// The comparison returns 1 when the first rectangle is nearer, so Sort orders each
			// list by descending camera distance.
			Comparison<Rectangle3D> comparison = new Comparison<Rectangle3D>(this.CompareRectanglesByDistance);
			transparentRectangles.Sort(comparison);
			ignoreDepthRectangles.Sort(comparison);
			// After concatenation the order is opaque, transparent, then ignore-depth. Because all
			// ignore-depth rectangles are at the end, ZEnable switches off at most once in the
			// loop.
			rectangles.AddRange(transparentRectangles);
			rectangles.AddRange(ignoreDepthRectangles);
			// Tracks the depth state the loop has set. It starts as false, meaning the z buffer is
			// taken to be on when drawing begins.
			bool ignoreDepth = false;
			foreach (Rectangle3D rectangle in rectangles)
			{
				if (rectangle.m_bIgnoreDepth != ignoreDepth)
				{
					ignoreDepth = rectangle.m_bIgnoreDepth;
					m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ignoreDepth ? ZBufferType.DontUseZBuffer : ZBufferType.UseZBuffer);
					// The change is committed when an effect is loaded, so the loaded effect uses
					// the new depth state before the next draw.
					if (m_rd.CurrentEffectLoaded())
					{
						m_rd.CurrentEffectCommitChanges();
					}
				}
				// Update runs before m_matWorld and m_model are read for this draw.
				rectangle.Update(m_view3D);
				bool stateChanged = false;
				// PrepareTransparency3D reports through stateChanged whether it changed state;
				// FinishTransparency3D receives that flag at the end of the same iteration.
				PrepareTransparency3D(rectangle, ref stateChanged, new DrawData[] { rectangle.m_model }, true);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, rectangle.m_matWorld);
				RectangleFill rectangleFill = rectangle.m_rectangleFill;
				int alpha = 255;
				// Image fills use source-alpha / inverse-source-alpha blending, and their image
				// alpha becomes the alpha used for the material below.
				if (rectangleFill.m_bUseImage)
				{
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
					m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
					m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
					m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOperation>(ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, ElvaRo.RenderingDefinitions.BlendOperation.Add);
					m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MinFilter, RenderingDefinitions.TextureFilter.Linear);
					m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MagFilter, RenderingDefinitions.TextureFilter.Linear);
					// The texture is created when an image exists and either no id has been
					// assigned (negative) or the renderer has disposed it. The id is stored on the
					// fill so later frames reuse the texture.
					if (rectangleFill.m_image != null && (rectangleFill.m_idMaterialID < 0 || m_rd.IsTextureDisposed(rectangleFill.m_idMaterialID)))
					{
						rectangleFill.m_idMaterialID = m_rd.CreateTexture(rectangleFill.m_imageBits, rectangleFill.m_iImageAlpha);
					}
					m_rd.SetTexture(0, rectangleFill.m_idMaterialID);
					alpha = rectangleFill.m_iImageAlpha;
				}
				else
				{
					// -1 unbinds stage 0, so a plain-colour rectangle is not drawn with a texture
					// left by a previous image rectangle.
					m_rd.SetTexture(0, -1);
				}
				// Highlighting builds a separate material value, so the fill's stored material is
				// left unchanged.
				if (rectangle.IsHighlighted())
				{
					RenderingEngineBase.Material material = rectangleFill.m_material.m_3DMaterial;
					ColorRD highlightColor = material.m_emissiveColor;
					if (rectangle.m_mouseHighlight == Highlight.Blink)
					{
						// Blink mode increments lmtcq and takes lmtby as the highlight colour.
						lmtcq++;
						highlightColor = lmtby;
					}
					else if (rectangle.m_mouseHighlight == Highlight.Simple)
					{
						highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
					}
					RenderingEngineBase.Material value = default(RenderingEngineBase.Material);
					value.m_ambientColor = material.m_ambientColor;
					value.m_diffuseColor = material.m_diffuseColor;
					value.m_emissiveColor = value.m_emissiveColor.CalculateGradient(highlightColor, 50.0);
					value.m_fSpecularPower = material.m_fSpecularPower;
					value.m_specularColor = material.m_specularColor;
					// Image alpha replaces the diffuse alpha. For example, alpha 128 turns an
					// opaque red diffuse into red with alpha 128.
					if (alpha < 255)
					{
						value.m_diffuseColor = ColorRD.FromArgb(alpha, value.m_diffuseColor);
					}
					m_rd.SetMaterial(value);
				}
				else
				{
					// The stored diffuse colour is saved and put back after SetMaterial. This
					// keeps the image alpha out of the fill's material, where the next gathering
					// pass would otherwise read it in the transparency test.
					ColorRD diffuseColor = rectangleFill.m_material.m_3DMaterial.m_diffuseColor;
					if (alpha < 255)
					{
						rectangleFill.m_material.m_3DMaterial.m_diffuseColor = ColorRD.FromArgb(alpha, rectangleFill.m_material.m_3DMaterial.m_diffuseColor);
					}
					m_rd.SetMaterial(rectangleFill.m_material.m_3DMaterial);
					rectangleFill.m_material.m_3DMaterial.m_diffuseColor = diffuseColor;
				}
				m_rd.DrawWith3DDrawData(rectangle.m_model);
				// After an image rectangle, filtering on stage 0 is set back to None.
				if (rectangleFill.m_bUseImage)
				{
					m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MinFilter, RenderingDefinitions.TextureFilter.None);
					m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.MagFilter, RenderingDefinitions.TextureFilter.None);
				}
				FinishTransparency3D(stateChanged);
			}
			// When the last rectangle ignored depth, the z buffer is turned back on before
			// returning.
			if (ignoreDepth)
			{
				m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
				if (m_rd.CurrentEffectLoaded())
				{
					m_rd.CurrentEffectCommitChanges();
				}
			}
			// Unbinds the texture and resets the world transform, then restores the shared end
			// state including counterclockwise culling.
			m_rd.SetTexture(0, -1);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialDefault);
			m_rd.DisableAuxDepthStencilSurface();
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
		}

		/// <summary>
		/// Builds the renderer's light list from the enabled lights of view. It also resets and
		/// recounts view.m_Chart's light counters: any enabled light whose type is not
		/// DirectionalLight raises the point light count.
		/// </summary>
		internal static RDLight3DList CreateLightList(View3DBase view)
		{
			RDLight3DList lightList = new RDLight3DList();
			view.m_Chart.m_iEnabledDirectionalLightCount = 0;
			view.m_Chart.m_iEnabledPointLightCount = 0;
			if (view.m_listLights != null)
			{
				foreach (Views.View3D.Light3D light3D in view.m_listLights)
				{
					if (light3D.m_bEnabled)
					{
						// The light type is cast by its numeric value into the renderer's
						// LightType. Target and location are copied into PointDouble3D values.
						lightList.Add(new ElvaRo.RenderingDefinitions.Light3D(light3D.m_bEnabled, (ElvaRo.RenderingDefinitions.LightType)light3D.m_type, light3D.m_ambientColorRD, light3D.m_diffuseColorRD, light3D.m_specularColorRD, new ElvaRo.RenderingDefinitions.PointDouble3D(light3D.m_target.X, light3D.m_target.Y, light3D.m_target.Z), light3D.m_bLocationFromCamera, new ElvaRo.RenderingDefinitions.PointDouble3D(light3D.m_location.X, light3D.m_location.Y, light3D.m_location.Z), light3D.m_dSpotlightDistribution, light3D.m_dSpotlightConeAngle, light3D.m_dAttn0, light3D.m_dAttn1, light3D.m_dAttn2));
						if (light3D.m_type == LightType.DirectionalLight)
						{
							view.m_Chart.m_iEnabledDirectionalLightCount++;
						}
						else
						{
							view.m_Chart.m_iEnabledPointLightCount++;
						}
					}
				}
			}
			return lightList;
		}

		/// <summary>
		/// Draws visible Polygon3D objects in two passes, with transparency judged only by the
		/// material's diffuse alpha below 255. Each polygon draws mtyzm with Clockwise culling and
		/// mtqyh with Counterclockwise culling.
		/// </summary>
		private void RenderPolygons3D()
		{
			List<Polygon3D> transparentPolygons = new List<Polygon3D>();
			List<Polygon3D> opaquePolygons = new List<Polygon3D>();
			if (this.m_view3D.m_listPolygons != null)
			{
				foreach (Polygon3D polygon3D in this.m_view3D.m_listPolygons)
				{
					if (polygon3D.m_bVisible)
					{
						if (polygon3D.m_material.m_3DMaterial.m_diffuseColor.A < 255)
						{
							transparentPolygons.Add(polygon3D);
						}
						else
						{
							opaquePolygons.Add(polygon3D);
						}
					}
				}
			}
			// The transparent list is sorted farthest-first before the emptiness check; the opaque
			// list keeps its original order.
			transparentPolygons.Sort(new Comparison<Polygon3D>(this.ComparePolygonsByDistance));
			// With nothing to draw, the method returns before setting lighting or transforms.
			if (transparentPolygons.Count + opaquePolygons.Count < 1)
			{
				return;
			}
			RDLight3DList lightList = LightningChart.CreateLightList(this.m_view3D);
			this.m_rd.SetLighting(lightList, this.m_view3D.m_camera.relativeViewPos);
			this.m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, this.m_view3D.m_camera.matView);
			this.m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, this.m_view3D.m_camera.matProjection);
			this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
			this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, TextureAddress.Wrap);
			this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, TextureAddress.Wrap);
			this.m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressW, TextureAddress.Wrap);
			this.m_rd.EnableAntiAlias(true);
			// Polygons are drawn without a texture.
			this.m_rd.SetTexture(0, -1);
			// Pass 0 draws the opaque polygons and pass 1 the transparent ones, so transparent
			// surfaces blend over finished opaque geometry. The transparent list is sorted farthest
			// first above.
			for (int pass = 0; pass < 2; pass++)
			{
				List<Polygon3D> polygons;
				if (pass == 0)
				{
					polygons = opaquePolygons;
				}
				else
				{
					polygons = transparentPolygons;
				}
				using (List<Polygon3D>.Enumerator enumerator = polygons.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Polygon3D polygon3D = enumerator.Current;
						// When mtyin is set, mtyqa runs before the polygon is drawn.
						if (polygon3D.mtyin)
						{
							polygon3D.mtyqa();
						}
						// A polygon whose mtqyh is null is skipped entirely, including its mtyzm.
						if (polygon3D.mtqyh != null)
						{
							bool stateChanged = false;
							// Both draw data objects go to PrepareTransparency3D;
							// FinishTransparency3D undoes its changes after the draws.
							PrepareTransparency3D(polygon3D, ref stateChanged, new DrawData[] { polygon3D.mtqyh, polygon3D.mtyzm }, true);
							// mtyzx is called with the view before natwi is used as the world
							// transform.
							polygon3D.mtyzx(this.m_view3D);
							m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, polygon3D.natwi);
							if (polygon3D.IsHighlighted())
							{
								RenderingEngineBase.Material material = polygon3D.m_material.m_3DMaterial;
								ColorRD highlightColor = material.m_emissiveColor;
								if (polygon3D.m_mouseHighlight == Highlight.Blink)
								{
									lmtcq++;
									highlightColor = lmtby;
								}
								else if (polygon3D.m_mouseHighlight == Highlight.Simple)
								{
									highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
								}
								RenderingEngineBase.Material value = default(RenderingEngineBase.Material);
								value.m_ambientColor = material.m_ambientColor;
								value.m_diffuseColor = material.m_diffuseColor;
								// The highlighted emissive colour is CalculateGradient of the new
								// value's emissive colour toward highlightColor with 50.0; the
								// other colours and the specular power are copied.
								value.m_emissiveColor = value.m_emissiveColor.CalculateGradient(highlightColor, 50.0);
								value.m_fSpecularPower = material.m_fSpecularPower;
								value.m_specularColor = material.m_specularColor;
								m_rd.SetMaterial(value);
							}
							else
							{
								m_rd.SetMaterial(polygon3D.m_material.m_3DMaterial);
							}
							// Each draw data is drawn under its own cull mode.
							if (polygon3D.mtyzm != null)
							{
								m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Clockwise);
								m_rd.DrawWith3DDrawData(polygon3D.mtyzm);
							}
							if (polygon3D.mtqyh != null)
							{
								m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
								m_rd.DrawWith3DDrawData(polygon3D.mtqyh);
							}
							FinishTransparency3D(stateChanged);
						}
					}
				}
			}
			// Culling is not reset here: every polygon that reaches the draws has a non-null
			// mtqyh, so the last cull setting is Counterclockwise, and when none reaches them
			// culling was never changed.
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialDefault);
			m_rd.DisableAuxDepthStencilSurface();
		}

		/// <summary>
		/// Turns each polygon's printDocument axis values into view coordinates with mtywy, mtywz
		/// and mtyxa against the view dimensions, then compares their distances to the camera.
		/// Distances 5 and 10 return 1, which places the nearer polygon after the farther one.
		/// </summary>
		private int ComparePolygonsByDistance(Polygon3D first, Polygon3D second)
		{
			float x = first.mtywy.AxisValueToCoord(first.printDocument.X, this.m_view3D.m_dimensions.m_dWidth);
			float y = first.mtywz.AxisValueToCoord(first.printDocument.Y, this.m_view3D.m_dimensions.m_dHeight);
			float z = first.mtyxa.AxisValueToCoord(first.printDocument.Z, this.m_view3D.m_dimensions.m_dDepth);
			float x2 = second.mtywy.AxisValueToCoord(second.printDocument.X, this.m_view3D.m_dimensions.m_dWidth);
			float y2 = second.mtywz.AxisValueToCoord(second.printDocument.Y, this.m_view3D.m_dimensions.m_dHeight);
			float z2 = second.mtyxa.AxisValueToCoord(second.printDocument.Z, this.m_view3D.m_dimensions.m_dDepth);
			SharpDX.Vector3 firstPosition = new SharpDX.Vector3(x, y, z);
			SharpDX.Vector3 secondPosition = new SharpDX.Vector3(x2, y2, z2);
			float firstDistance = SharpDX.Vector3.Distance(this.m_view3D.m_camera.relativeViewPos, firstPosition);
			float secondDistance = SharpDX.Vector3.Distance(this.m_view3D.m_camera.relativeViewPos, secondPosition);
			// Equal distances return 0, so polygons at the same distance have no defined relative
			// order after Sort.
			if (firstDistance < secondDistance)
			{
				return 1;
			}
			if (firstDistance == secondDistance)
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Same farthest-first ordering as ComparePolygonsByDistance, measured from each
		/// rectangle's m_center through its own X, Y and Z axes.
		/// </summary>
		private int CompareRectanglesByDistance(Rectangle3D first, Rectangle3D second)
		{
			float x = first.m_xAxis.AxisValueToCoord(first.m_center.X, this.m_view3D.m_dimensions.m_dWidth);
			float y = first.m_yAxis.AxisValueToCoord(first.m_center.Y, this.m_view3D.m_dimensions.m_dHeight);
			float z = first.m_zAxis.AxisValueToCoord(first.m_center.Z, this.m_view3D.m_dimensions.m_dDepth);
			float x2 = second.m_xAxis.AxisValueToCoord(second.m_center.X, this.m_view3D.m_dimensions.m_dWidth);
			float y2 = second.m_yAxis.AxisValueToCoord(second.m_center.Y, this.m_view3D.m_dimensions.m_dHeight);
			float z2 = second.m_zAxis.AxisValueToCoord(second.m_center.Z, this.m_view3D.m_dimensions.m_dDepth);
			SharpDX.Vector3 firstPosition = new SharpDX.Vector3(x, y, z);
			SharpDX.Vector3 secondPosition = new SharpDX.Vector3(x2, y2, z2);
			float firstDistance = SharpDX.Vector3.Distance(this.m_view3D.m_camera.relativeViewPos, firstPosition);
			float secondDistance = SharpDX.Vector3.Distance(this.m_view3D.m_camera.relativeViewPos, secondPosition);
			if (firstDistance < secondDistance)
			{
				return 1;
			}
			if (firstDistance == secondDistance)
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Writes each enabled light into the current effect as indexed parameters, then writes the
		/// counts and commits. Lights of any type other than DirectionalLight or PointOfLight are
		/// neither uploaded nor counted. The chart counters are zeroed first and set to the final
		/// counts at the end.
		/// </summary>
		internal void SetShaderLights(View3DBase view)
		{
			int directionalCount = 0;
			int pointCount = 0;
			this.m_iEnabledDirectionalLightCount = 0;
			this.m_iEnabledPointLightCount = 0;
			if (view.m_listLights != null)
			{
				foreach (Views.View3D.Light3D light3D in view.m_listLights)
				{
					if (light3D.m_bEnabled)
					{
						if (light3D.m_type == LightType.DirectionalLight)
						{
							// Example direction: location (0,10,0) and target (0,0,0) give
							// (0,-10,0), normalized to (0,-1,0).
							SharpDX.Vector3 location = new SharpDX.Vector3((float)light3D.m_location.X, (float)light3D.m_location.Y, (float)light3D.m_location.Z);
							// With m_bLocationFromCamera set, the camera's relative view position
							// replaces the configured location.
							if (light3D.m_bLocationFromCamera)
							{
								location = view.m_camera.relativeViewPos;
							}
							SharpDX.Vector3 direction = new SharpDX.Vector3((float)light3D.m_target.X - location.X, (float)light3D.m_target.Y - location.Y, (float)light3D.m_target.Z - location.Z);
							direction.Normalize();
							// Parameter names combine a string-table entry with the index.
							// Directional and point lights use separate counters, so lights
							// [directional, point, directional] fill directional slots 0 and 1 and
							// point slot 0.
							m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83157) + directionalCount.ToString() + global::gtbbp.ljpln(82992), direction);
							m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(82998) + directionalCount.ToString() + global::gtbbp.ljpln(82992), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(light3D.m_diffuseColorRD));
							m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(82960) + directionalCount.ToString() + global::gtbbp.ljpln(82992), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(light3D.m_specularColorRD));
							directionalCount++;
						}
						if (light3D.m_type == LightType.PointOfLight)
						{
							SharpDX.Vector3 value = new SharpDX.Vector3((float)light3D.m_location.m_dX, (float)light3D.m_location.m_dY, (float)light3D.m_location.m_dZ);
							if (light3D.m_bLocationFromCamera)
							{
								value = view.m_camera.relativeViewPos;
							}
							m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83059) + pointCount.ToString() + global::gtbbp.ljpln(82992), value);
							m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(83047) + pointCount.ToString() + global::gtbbp.ljpln(82992), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(light3D.m_diffuseColorRD));
							m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(83039) + pointCount.ToString() + global::gtbbp.ljpln(82992), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(light3D.m_specularColorRD));
							// Attn0, Attn1 and Attn2 are packed into one vector in that order.
							m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83892) + pointCount.ToString() + global::gtbbp.ljpln(82992), new SharpDX.Vector3((float)light3D.m_dAttn0, (float)light3D.m_dAttn1, (float)light3D.m_dAttn2));
							pointCount++;
						}
					}
				}
			}
			// The counts are written after the loop, so they match the number of filled slots.
			m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83883), directionalCount);
			m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83869), pointCount);
			m_rd.CurrentEffectCommitChanges();
			this.m_iEnabledDirectionalLightCount = directionalCount;
			this.m_iEnabledPointLightCount = pointCount;
		}

		/// <summary>
		/// Does nothing when there is no renderer or no loaded effect. Otherwise it writes the
		/// inverse of enabled into one boolean effect parameter without committing it.
		/// </summary>
		internal void SetShaderSwitch(bool enabled)
		{
			if (this.m_rd == null || !this.m_rd.CurrentEffectLoaded())
			{
				return;
			}
			this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83853), !enabled);
		}

		/// <summary>
		/// Returns the eight corners of a box centred on the origin with lmtbs's dimensions. The
		/// first four lie at -depth/2 and the next four repeat them at +depth/2. Width 2, height 4
		/// and depth 6 give (-1,2,-3) as the first corner.
		/// </summary>
		internal SharpDX.Vector3[] GetBoundingBoxCorners()
		{
			return new SharpDX.Vector3[]
			{
				new SharpDX.Vector3((float)(-this.lmtbs.m_dimensions.m_dWidth / 2.0), (float)(this.lmtbs.m_dimensions.m_dHeight / 2.0), (float)(-this.lmtbs.m_dimensions.m_dDepth / 2.0)),
				new SharpDX.Vector3((float)(this.lmtbs.m_dimensions.m_dWidth / 2.0), (float)(this.lmtbs.m_dimensions.m_dHeight / 2.0), (float)(-this.lmtbs.m_dimensions.m_dDepth / 2.0)),
				new SharpDX.Vector3((float)(this.lmtbs.m_dimensions.m_dWidth / 2.0), (float)(-this.lmtbs.m_dimensions.m_dHeight / 2.0), (float)(-this.lmtbs.m_dimensions.m_dDepth / 2.0)),
				new SharpDX.Vector3((float)(-this.lmtbs.m_dimensions.m_dWidth / 2.0), (float)(-this.lmtbs.m_dimensions.m_dHeight / 2.0), (float)(-this.lmtbs.m_dimensions.m_dDepth / 2.0)),
				new SharpDX.Vector3((float)(-this.lmtbs.m_dimensions.m_dWidth / 2.0), (float)(this.lmtbs.m_dimensions.m_dHeight / 2.0), (float)(this.lmtbs.m_dimensions.m_dDepth / 2.0)),
				new SharpDX.Vector3((float)(this.lmtbs.m_dimensions.m_dWidth / 2.0), (float)(this.lmtbs.m_dimensions.m_dHeight / 2.0), (float)(this.lmtbs.m_dimensions.m_dDepth / 2.0)),
				new SharpDX.Vector3((float)(this.lmtbs.m_dimensions.m_dWidth / 2.0), (float)(-this.lmtbs.m_dimensions.m_dHeight / 2.0), (float)(this.lmtbs.m_dimensions.m_dDepth / 2.0)),
				new SharpDX.Vector3((float)(-this.lmtbs.m_dimensions.m_dWidth / 2.0), (float)(-this.lmtbs.m_dimensions.m_dHeight / 2.0), (float)(this.lmtbs.m_dimensions.m_dDepth / 2.0))
			};
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled in only when
		/// DRAW_DEBUG_OBJECTS is defined.
		/// </summary>
		[Conditional("DRAW_DEBUG_OBJECTS")]
		private void DrawDebugObjects()
		{
		}

		/// <summary>
		/// Calls dgnex only when a 3D view exists.
		/// </summary>
		private void RefreshView3D()
		{
			if (m_view3D != null)
			{
				m_view3D.dgnex();
			}
		}

		/// <summary>
		/// Draws the walls on one side of the series bounding box. A wall is in front when
		/// m_fDeletionConstant is below m_fSeriesBoundingBoxClosestDistanceSq: with a closest
		/// distance of 100, a constant of 80 is in front and a constant of 100 is behind.
		/// </summary>
		private void RenderWalls(bool frontWalls)
		{
			if (this.m_view3D.m_listWallsInWalls2D == null || this.m_view3D.m_listWallsInWalls2D.Count < 1)
			{
				return;
			}
			// Unlike the other passes, no view or projection transform is set here.
			RDLight3DList lightList = LightningChart.CreateLightList(this.m_view3D);
			this.m_rd.SetLighting(lightList, this.m_view3D.m_camera.relativeViewPos);
			this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
			// The first loop draws wall surfaces and skips fully transparent walls.
			foreach (WallBase wallBase in this.m_view3D.m_listWallsInWalls2D)
			{
				if (frontWalls)
				{
					if (wallBase.m_fDeletionConstant < this.m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !wallBase.m_bFullTransparent)
					{
						RenderWall(wallBase);
					}
				}
				else if (wallBase.m_fDeletionConstant >= this.m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !wallBase.m_bFullTransparent)
				{
					RenderWall(wallBase);
				}
			}
			// The default material, specular off and black ambient are restored before the grid
			// loop.
			this.m_rd.SetMaterial(this.m_view3D.m_materialDefault);
			this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
			this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.ToArgb());
			// The second loop draws grids for every wall on the requested side, including fully
			// transparent ones.
			using (List<WallBase>.Enumerator enumerator = this.m_view3D.m_listWallsInWalls2D.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					WallBase wall = enumerator.Current;
					if (frontWalls)
					{
						if (wall.m_fDeletionConstant < this.m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
						{
							RenderWallGrid(wall);
						}
					}
					else if (wall.m_fDeletionConstant >= this.m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
					{
						RenderWallGrid(wall);
					}
				}
			}
			this.m_rd.DisableAuxDepthStencilSurface();
		}

		/// <summary>
		/// Collects the visible annotations of whichever 3D view lmtbs refers to and draws any
		/// target crosshairs with temporary 3D settings. RenderAnnotation gathers the text into
		/// renderItems, which are drawn in one batch at the end.
		/// </summary>
		private void RenderAnnotations3D(RectangleRD viewport)
		{
			List<Annotation3DBase> annotations = new List<Annotation3DBase>();
			if (this.lmtbs == this.m_view3D)
			{
				int annotationCount = (this.m_view3D.m_listAnnotations != null) ? this.m_view3D.m_listAnnotations.Count : 0;
				for (int i = 0; i < annotationCount; i++)
				{
					// Every non-null annotation is reparented, including hidden ones.
					if (this.m_view3D.m_listAnnotations[i] != null)
					{
						this.m_view3D.m_listAnnotations[i].ChangeParentChartNode(this.m_view3D);
					}
					if (this.m_view3D.m_listAnnotations[i] != null && this.m_view3D.m_listAnnotations[i].m_bVisible)
					{
						annotations.Add(this.m_view3D.m_listAnnotations[i]);
					}
				}
			}
			else if (this.lmtbs == this.m_viewPie3D)
			{
				int annotationCount = (this.m_viewPie3D.m_listAnnotations != null) ? this.m_viewPie3D.m_listAnnotations.Count : 0;
				for (int j = 0; j < annotationCount; j++)
				{
					if (this.m_viewPie3D.m_listAnnotations[j] != null)
					{
						this.m_viewPie3D.m_listAnnotations[j].ChangeParentChartNode(this.m_viewPie3D);
					}
					if (this.m_viewPie3D.m_listAnnotations[j] != null && this.m_viewPie3D.m_listAnnotations[j].m_bVisible)
					{
						annotations.Add(this.m_viewPie3D.m_listAnnotations[j]);
					}
				}
			}
			else
			{
				// When lmtbs is neither view, a warning is reported and nothing is drawn.
				this.ReportChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, viewport, global::gtbbp.ljpln(83965), null, false, null);
				return;
			}
			View3DBase activeView;
			// activeView is the same view whose list was collected above.
			if (this.lmtbs != this.m_view3D)
			{
				activeView = this.m_viewPie3D;
			}
			else
			{
				activeView = this.m_view3D;
			}
			View3DBase view = activeView;
			List<BatchTextDrawItem> renderItems = new List<BatchTextDrawItem>();
			foreach (Annotation3DBase annotation3DBase in annotations)
			{
				if (annotation3DBase != null)
				{
					annotation3DBase.ChangeParentChartNode(view);
				}
				// Selected annotations and those with the crosshair On lose navef. When the
				// crosshair branch below runs, a null navef triggers onDrawingBackgroundChanged.
				if (annotation3DBase.m_eInteraction == UserInteractiveObject.InteractionState.Selected || annotation3DBase.m_eTargetCrosshair == TargetCrossHair.On)
				{
					annotation3DBase.navef = null;
				}
				// When the first navfi flag is set, OnTargetBackgroundChanged runs before drawing.
				if (annotation3DBase.navfi[0])
				{
					annotation3DBase.OnTargetBackgroundChanged();
				}
				// The clip rectangle is cleared for each annotation.
				this.m_rd.SetClipRect(RectangleRD.Empty);
				if (annotation3DBase.m_eTargetCrosshair != TargetCrossHair.Off && annotation3DBase.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
				{
					if (annotation3DBase.navef == null)
					{
						annotation3DBase.onDrawingBackgroundChanged();
					}
					// The crosshair is drawn when it is On, or when it is Auto and the annotation
					// is being worked with: hovered while selected, dragged, selected or released.
					if (annotation3DBase.m_eTargetCrosshair == TargetCrossHair.On || (annotation3DBase.m_eTargetCrosshair == TargetCrossHair.Auto && ((annotation3DBase.m_bSelected && annotation3DBase.m_eInteraction == UserInteractiveObject.InteractionState.IdleOver) || annotation3DBase.m_eInteraction == UserInteractiveObject.InteractionState.Drag || annotation3DBase.m_eInteraction == UserInteractiveObject.InteractionState.Selected || annotation3DBase.m_eInteraction == UserInteractiveObject.InteractionState.Release)))
					{
						// Switches to 3D: viewport set to the view's MarginsRect, the camera's
						// view-projection, identity world and z buffer on.
						RectangleRD viewRectangle = view.MarginsRect;
						view.CalcCameraProjectionScaling();
						this.m_rd.PrepareFor3D(false);
						this.m_rd.SetViewAndProjectionMatrix(view.m_camera.matViewProjection);
						this.m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, SharpDX.Matrix.Identity);
						this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, true);
						this.m_rd.SetViewPort(viewRectangle);
						this.m_rd.DrawWithDrawData(annotation3DBase.navef);
						// Restores the given viewport, recomputes and reapplies the camera's
						// view-projection, then returns to XY drawing for RenderAnnotation.
						this.m_rd.SetViewPort(viewport);
						view.CalcCameraProjectionScaling();
						this.m_rd.SetViewAndProjectionMatrix(view.m_camera.matViewProjection);
						this.m_rd.InitializeXYDraw();
					}
				}
				this.RenderAnnotation(annotation3DBase, renderItems);
			}
			// All annotation text is drawn in one batch, and the items are then disposed and the
			// list cleared.
			this.m_rd.DrawRotatedStringBatch(renderItems, false);
			ExtensionsClass.DisposeAllAndClear<BatchTextDrawItem>(renderItems);
			// The z buffer is left off after annotations.
			this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);
		}
	}
}
