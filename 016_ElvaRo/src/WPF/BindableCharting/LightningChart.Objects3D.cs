/*
 * Draws the chart's 3D objects through the rendering device m_rd: rectangles, polygons, walls with
 * their grids, a camera target marker and single debug vectors. Each drawing method collects the
 * visible items from the view's lists and rebuilds stale draw data. It then sets lights, view and
 * projection transforms and render states, and draws each item with its own world transform and
 * material. Afterwards it resets the device toward an identity world, no material and disabled
 * lights, so later drawing starts from a known state. Opaque items are drawn before transparent
 * ones, and transparent rectangles are ordered farthest from the camera first. Lights are turned
 * either into a render-engine light list or into shader effect parameters, and both paths record
 * the enabled directional and point light counts on the chart.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using RenderingDefinitions_Extensions = ElvaRo.RenderingDefinitions.InternalExtensions.Extensions;

using SharpDX;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Color = System.Drawing.Color;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using Cursors = System.Windows.Input.Cursors;
using Point = System.Windows.Point;
using View = ElvaRo.WPF.BindableCharting.Views.View3D.View3D;
using BlendOperation = ElvaRo.RenderingDefinitions.BlendOperation;
using BlendOption = ElvaRo.RenderingDefinitions.BlendOption;
using Cull = ElvaRo.RenderingDefinitions.Cull;
using RenderState = ElvaRo.RenderingDefinitions.RenderState;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;
using TextureAddress = ElvaRo.RenderingDefinitions.TextureAddress;
using TextureFilter = ElvaRo.RenderingDefinitions.TextureFilter;
using TransformState = ElvaRo.RenderingDefinitions.TransformState;
using static ElvaRo.RenderingDefinitions.MediaColorExtensions;

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Draws one line from the origin along the given direction, scaled to half the view width.
		/// With width 200 and vector (1,0,0), the line runs from (0,0,0) to (100,0,0). The draw
		/// data is created, drawn and disposed on every call, so nothing is cached between frames.
		/// </summary>
		private void DrawVector3D(ColorRD color, Vector3 vector)
		{
			float fSize = (float)(m_view3D.m_dimensions.m_dWidth / 2.0);
			// The origin-to-tip pair is repeated three times, so the same segment is passed three
			// times as line vertices.
			Vector3[] vertices = new [] { new Vector3(), vector * fSize, new Vector3(), vector * fSize, new Vector3(), vector * fSize };
			DrawData ddVector = m_rd.MakeLineDrawData3D(vertices, true, 1, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, color, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
			m_rd.DrawWithDrawData(ddVector);
			ElvaRo.RenderingEngine.DrawData.Dispose(ddVector);
		}

		private void DrawRectangles3D()
		{
			// Counts only visible rectangles. When none are visible, the early return below leaves
			// every render state untouched.
			int rectCount = 0;
			var rectangles3DTransparent = new List<Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);
			var rectangles3DOpaque = new List<Rectangle3D>(m_view3D.m_listRectangles != null ? m_view3D.m_listRectangles.Count : 0);

			if (m_view3D.m_listRectangles != null)
			{
				foreach (var rectangle in m_view3D.m_listRectangles)
				{
					if (rectangle.m_bVisible)
					{
						// A rectangle counts as transparent if either its material's diffuse alpha
						// or its image alpha is below 255. Only fully opaque ones go to the opaque
						// list.
						if (rectangle.m_rectangleFill.m_material.DiffuseColor.A < 255 || rectangle.m_rectangleFill.m_iImageAlpha < 255)
							rectangles3DTransparent.Add(rectangle);
						else
							rectangles3DOpaque.Add(rectangle);

						if (rectangle.m_bIsDrawDataDirty)
						{
							// Owners are set before the rebuild, so the rebuilt draw data can use
							// the view it belongs to.
							rectangle.SetSubNodeOwners(m_view3D);
							rectangle.RebuildDrawData();
						}

						rectCount++;
					}
				}
			}

			if (rectCount == 0)
				return;

			var Lights = CreateRELightsList(m_view3D);
			m_rd.SetLighting(Lights, m_view3D.m_camera.m_vLocation);

			m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
			m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);

			m_rd.SetRenderState(RenderState.SpecularEnable, true);
			// Culling is off, so both faces of a flat rectangle are visible from either side. The
			// previous cull mode is restored at the end as Counterclockwise.
			m_rd.SetRenderState(RenderState.CullMode, Cull.None);
			m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
			m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
			m_rd.EnableAntiAlias(true);

			// Sort the rectangles closest distance from camera to rectangle center.
			var comparer = new Comparison<Rectangle3D>((rectangle1, rectangle2) => CompareRectangle3DClosestDistance(rectangle1, rectangle2));
			// The comparer returns 1 when the first rectangle is closer, so the list ends up
			// farthest first. Appending it after the opaque rectangles means opaque ones are drawn
			// first and transparent ones back to front.
			rectangles3DTransparent.Sort(comparer);
			rectangles3DOpaque.AddRange(rectangles3DTransparent);
			foreach (var rectangle in rectangles3DOpaque)
			{
				rectangle.CalculateWorldTransformMatrix(m_view3D);
				bool bOITBlending = false;
				// PrepareItemRenderingMode may switch on OIT blending and report it through
				// bOITBlending. RestoreOITBlending at the end of the iteration must receive that
				// same flag.
				PrepareItemRenderingMode(rectangle, ref bOITBlending, new [] { rectangle.m_dd }, true);
				m_rd.SetTransform(TransformState.World, rectangle.m_worldTransformMatrice);
			
				var fill = rectangle.m_rectangleFill;
				int iImageAlpha = 255;
				if (fill.m_bUseImage)
				{
					m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
					m_rd.SetRenderState(RenderState.SourceBlendAlpha, BlendOption.SourceAlpha);
					m_rd.SetRenderState(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
					m_rd.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);
					m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
					m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);

					// The texture is built lazily from the bitmap data on first use, or again if
					// the device has disposed it. A negative handle means no texture yet.
					if (fill.m_image != null && (fill.m_texture < 0 || m_rd.IsTextureDisposed(fill.m_texture)))
						fill.m_texture = m_rd.CreateTexture(fill.m_bitmapData, fill.m_iImageAlpha);

					m_rd.SetTexture(0, fill.m_texture);

					// The image alpha is kept so that the material's diffuse alpha can follow it
					// below. Without an image it stays 255 and nothing is changed.
					iImageAlpha = fill.m_iImageAlpha;
				}
				else
				{
					m_rd.SetTexture(0, -1);
				}

				if (rectangle.IsHighlighted())
				{
					var originalMaterial = fill.m_material.m_material;
					// The original emissive colour is the default highlight colour, so only Blink
					// and Simple bring in a different colour. Blink also increments
					// m_iActiveEffectCount.
					ColorRD highlightColor = originalMaterial.m_emissiveColor;
					if (rectangle.m_mouseHighlight == Highlight.Blink)
					{
						++m_iActiveEffectCount;
						highlightColor = m_colorBlinkGradient;
					}
					else if (rectangle.m_mouseHighlight == Highlight.Simple)
					{
						highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
					}

					// Apply highlight colors to original material.
					var newMaterial = default(RenderingEngineBase.Material);
					newMaterial.m_ambientColor = originalMaterial.m_ambientColor;
					newMaterial.m_diffuseColor = originalMaterial.m_diffuseColor;
					// The highlight colour is mixed at 50 into the original emissive colour.
					newMaterial.m_emissiveColor = originalMaterial.m_emissiveColor.CalculateGradient(highlightColor, 50);
					newMaterial.m_fSpecularPower = originalMaterial.m_fSpecularPower;
					newMaterial.m_specularColor = originalMaterial.m_specularColor;

					if (iImageAlpha < 255)
						newMaterial.m_diffuseColor = ColorRD.FromArgb(iImageAlpha, newMaterial.m_diffuseColor);
					
					m_rd.SetMaterial(newMaterial);
				}
				else 
				{
					// The stored diffuse colour is saved, overwritten with the image alpha only
					// for the SetMaterial call, and then put back. The shared material therefore
					// keeps its own alpha for the next frame and for the transparency test above.
					var originalMaterial = fill.m_material.m_material.m_diffuseColor;
					if (iImageAlpha < 255)
						fill.m_material.m_material.m_diffuseColor = ColorRD.FromArgb(iImageAlpha, fill.m_material.m_material.m_diffuseColor);
					
					m_rd.SetMaterial(fill.m_material.m_material);

					fill.m_material.m_material.m_diffuseColor = originalMaterial;
				}

				m_rd.DrawWith3DDrawData(rectangle.m_dd);

				if (fill.m_bUseImage)
				{
					// Filters are set to None after a textured rectangle. The next textured
					// rectangle sets Linear again before it draws.
					m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
					m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
				}

				RestoreOITBlending(bOITBlending);
			}

			// These steps reset texture, world transform, specular, ambient, material, lights and
			// cull mode for whatever is drawn next.
			m_rd.SetTexture(0, -1);
			m_rd.SetTransform(TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(RenderState.SpecularEnable, false);
			m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialNone);
			m_rd.DisableLights();
			m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
		}

		/// <summary>
		/// Converts the view's enabled lights into a render-engine light list and resets, then
		/// recounts, the chart's enabled light counters. Disabled lights are skipped and not
		/// counted.
		/// </summary>
		internal static RDLight3DList CreateRELightsList(View3DBase view)
		{
			var list = new RDLight3DList();
			view.m_chart.m_iEnabledDirectionalLightCount = view.m_chart.m_iEnabledPointLightCount = 0;
			if (view.m_listLights != null)
			{
				foreach (var light in view.m_listLights)
				{
					if (light.m_bEnabled)
					{
						// Target and location are copied into PointDouble3D because the engine's
						// Light3D takes that type.
						var pt3D_target = new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_target.X, light.m_target.Y, light.m_target.Z);
						var pt3D_loc = new ElvaRo.RenderingDefinitions.PointDouble3D(light.m_location.X, light.m_location.Y, light.m_location.Z);
						
						list.Add(new ElvaRo.RenderingDefinitions.Light3D(light.m_bEnabled, (ElvaRo.RenderingDefinitions.LightType)light.m_type, light.m_ambientColor, light.m_diffuseColor, light.m_specularColor, pt3D_target, light.m_bLocationFromCamera, pt3D_loc, light.m_dSpotlightDistribution, light.m_dSpotlightConeAngle, light.m_dAttn0, light.m_dAttn1, light.m_dAttn2));

						// Only SunLight counts as directional. Every other enabled type is counted
						// as a point light.
						if (light.m_type == LightType.SunLight)
							view.m_chart.m_iEnabledDirectionalLightCount++;
						else
							view.m_chart.m_iEnabledPointLightCount++;
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Draws visible polygons in two passes, opaque first and then transparent. Transparency
		/// here depends only on the diffuse alpha, and neither list is sorted.
		/// </summary>
		private void DrawPolygons3D()
		{
			var polygons3DTransparent = new List<Polygon3D>();
			var polygons3DOpaque = new List<Polygon3D>();

			if (m_view3D.m_listPolygons != null)
			{
				foreach (var polygon in m_view3D.m_listPolygons)
				{
					if (polygon.m_bVisible)
					{
						if (polygon.m_material.m_material.m_diffuseColor.A < 255)
							polygons3DTransparent.Add(polygon);
						else
							polygons3DOpaque.Add(polygon);
					}
				}
			}

			// With no visible polygons, the method returns before any lighting or render state is
			// set.
			if (polygons3DTransparent.Count + polygons3DOpaque.Count < 1)
				return;

			var Lights = CreateRELightsList(m_view3D);
			m_rd.SetLighting(Lights, m_view3D.m_camera.m_vLocation);

			m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
			m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);

			m_rd.SetRenderState(RenderState.SpecularEnable, true);
			m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Wrap);
			m_rd.EnableAntiAlias(true);

			m_rd.SetTexture(0, -1);

			int loopCount = 2;
			for (int loop = 0; loop < loopCount; loop++)
			{
				// loop == 0 draw opaque polygons
				// loop == 1 draw transparent polygons
				List<Polygon3D> polygons3D;
				if (loop == 0)
					polygons3D = polygons3DOpaque;
				else // loop == 1
					polygons3D = polygons3DTransparent;

				foreach (var polygon in polygons3D)
				{
					// Stale draw data is rebuilt inside the drawing loop. The null check right
					// after skips polygons whose rebuild produced no draw data.
					if (polygon.m_bIsDrawDataDirty)
						polygon.RebuildDrawData();

					if (polygon.m_dd != null)
					{
						bool bOITBlending = false;
						// Both draw data objects are passed so the rendering mode can apply to
						// each part that is drawn.
						PrepareItemRenderingMode(polygon, ref bOITBlending, new [] { polygon.m_dd, polygon.m_ddClockwise }, true);

						polygon.CalculateWorldTransformMatrix(m_view3D);
						m_rd.SetTransform(TransformState.World, polygon.m_worldTransformMatrice);

						if (polygon.IsHighlighted())
						{
							var originalMaterial = polygon.m_material.m_material;
							var highlightColor = originalMaterial.m_emissiveColor;
							if (polygon.m_mouseHighlight == Highlight.Blink)
							{
								++m_iActiveEffectCount;
								highlightColor = m_colorBlinkGradient;
							}
							else if (polygon.m_mouseHighlight == Highlight.Simple)
							{
								highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
							}

							// Apply highlight colors to original material.
							var newMaterial = default(RenderingEngineBase.Material);
							newMaterial.m_ambientColor = originalMaterial.m_ambientColor;
							newMaterial.m_diffuseColor = originalMaterial.m_diffuseColor;
							// As with rectangles, the highlight is mixed into a copy of the
							// material, so the polygon's own material is never changed.
							newMaterial.m_emissiveColor = originalMaterial.m_emissiveColor.CalculateGradient(highlightColor, 50);
							newMaterial.m_fSpecularPower = originalMaterial.m_fSpecularPower;
							newMaterial.m_specularColor = originalMaterial.m_specularColor;

							m_rd.SetMaterial(newMaterial);
						}
						else
						{
							m_rd.SetMaterial(polygon.m_material.m_material);
						}

						// The clockwise part is drawn with clockwise culling and the main part
						// with counterclockwise culling, so each draw data shows the faces of its
						// own winding. After a polygon is drawn, the cull mode stays
						// Counterclockwise.
						if (polygon.m_ddClockwise != null)
						{
							m_rd.SetRenderState(RenderState.CullMode, Cull.Clockwise);
							m_rd.DrawWith3DDrawData(polygon.m_ddClockwise);
						}

						if (polygon.m_dd != null)
						{
							m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
							m_rd.DrawWith3DDrawData(polygon.m_dd);
						}

						RestoreOITBlending(bOITBlending);
					}
				}
			}

			// Unlike DrawRectangles3D, this reset leaves the cull mode and the texture as they
			// are.
			m_rd.SetTransform(TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(RenderState.SpecularEnable, false);
			m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialNone);
			m_rd.DisableLights();
		}

		// Comparer by distance from camera to polygon center, farthest first.
		private int ComparePolygon3DClosestDistance(Polygon3D polygon1, Polygon3D polygon2)
		{
			float dist1 = 0;
			float dist2 = 0;

			float xw1 = polygon1.m_xAxis.ValueToCoordW(polygon1.m_centerW.X, m_view3D.m_dimensions.m_dWidth);
			float yw1 = polygon1.m_yAxis.ValueToCoordW(polygon1.m_centerW.Y, m_view3D.m_dimensions.m_dHeight);
			float zw1 = polygon1.m_zAxis.ValueToCoordW(polygon1.m_centerW.Z, m_view3D.m_dimensions.m_dDepth);

			float xw2 = polygon2.m_xAxis.ValueToCoordW(polygon2.m_centerW.X, m_view3D.m_dimensions.m_dWidth);
			float yw2 = polygon2.m_yAxis.ValueToCoordW(polygon2.m_centerW.Y, m_view3D.m_dimensions.m_dHeight);
			float zw2 = polygon2.m_zAxis.ValueToCoordW(polygon2.m_centerW.Z, m_view3D.m_dimensions.m_dDepth);

			Vector3 vec1 = new Vector3(xw1, yw1, zw1);
			Vector3 vec2 = new Vector3(xw2, yw2, zw2);

			dist1 = Vector3.Distance(m_view3D.m_camera.m_vLocation, vec1);
			dist2 = Vector3.Distance(m_view3D.m_camera.m_vLocation, vec2);

			if (dist1 < dist2)
				return 1;
			else if (dist1 == dist2)
				return 0;
			else
				return -1;
		}

		/// <summary>
		/// Same ordering as for polygons, but based on the rectangle's centre. With dist1 = 5 and
		/// dist2 = 8 it returns 1, so rect1 sorts after rect2 and the farther rectangle is drawn
		/// first.
		/// </summary>
		private int CompareRectangle3DClosestDistance(Rectangle3D rect1, Rectangle3D rect2)
		{
			float xw1 = rect1.m_xAxis.ValueToCoordW(rect1.m_center.X, m_view3D.m_dimensions.m_dWidth);
			float yw1 = rect1.m_yAxis.ValueToCoordW(rect1.m_center.Y, m_view3D.m_dimensions.m_dHeight);
			float zw1 = rect1.m_zAxis.ValueToCoordW(rect1.m_center.Z, m_view3D.m_dimensions.m_dDepth);

			float xw2 = rect2.m_xAxis.ValueToCoordW(rect2.m_center.X, m_view3D.m_dimensions.m_dWidth);
			float yw2 = rect2.m_yAxis.ValueToCoordW(rect2.m_center.Y, m_view3D.m_dimensions.m_dHeight);
			float zw2 = rect2.m_zAxis.ValueToCoordW(rect2.m_center.Z, m_view3D.m_dimensions.m_dDepth);

			Vector3 vec1 = new Vector3(xw1, yw1, zw1);
			Vector3 vec2 = new Vector3(xw2, yw2, zw2);

			float dist1 = Vector3.Distance(m_view3D.m_camera.m_vLocation, vec1);
			float dist2 = Vector3.Distance(m_view3D.m_camera.m_vLocation, vec2);

			if (dist1 < dist2)
				return 1;
			else if (dist1 == dist2)
				return 0;
			else
				return -1;
		}

		/// <summary>
		/// Writes enabled lights into indexed shader effect arrays, then the counts, then commits.
		/// Array slots are filled in list order, separately for directional and point lights. Only
		/// SunLight and PointOfLight are written. Other types are neither written nor counted, and
		/// the fields are zeroed first so they are correct even with no lights.
		/// </summary>
		internal void SetLightingToBasicEffect(View3DBase view)
		{
			int iDirectionalLightCount = 0, iPointLightCount = 0;
			m_iEnabledDirectionalLightCount = m_iEnabledPointLightCount = 0;

			if (view.m_listLights != null)
			{
				foreach (var light in view.m_listLights)
				{
					if (light.m_bEnabled)
					{
						if (light.m_type == LightType.SunLight)
						{
							Vector3 pt = new Vector3((float)light.m_location.X, (float)light.m_location.Y, (float)light.m_location.Z);
							// When the light follows the camera, its position is the camera
							// location and the stored location is ignored.
							if (light.m_bLocationFromCamera)
								pt = view.m_camera.m_vLocation;

							// The direction runs from the light position to its target and is then
							// normalized. With location (0,10,0) and target (0,0,0) it becomes
							// (0,-10,0), which normalizes to (0,-1,0).
							Vector3 tg = new Vector3((float)light.m_target.X - pt.X, (float)light.m_target.Y - pt.Y, (float)light.m_target.Z - pt.Z);
							tg.Normalize();

							m_rd.CurrentEffectSetValue("DirectionalLightDirection[" + iDirectionalLightCount + "]", tg);
							m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("DirectionalLightDiffuseColor[" + iDirectionalLightCount + "]", light.m_diffuseColor.ToRawColor4());
							m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("DirectionalLightSpecularColor[" + iDirectionalLightCount + "]", light.m_specularColor.ToRawColor4());
							++iDirectionalLightCount;
						}
						if (light.m_type == LightType.PointOfLight)
						{
							Vector3 pt = new Vector3((float)light.m_location.m_dX, (float)light.m_location.m_dY, (float)light.m_location.m_dZ);
							if (light.m_bLocationFromCamera)
								pt = view.m_camera.m_vLocation;

							m_rd.CurrentEffectSetValue("PointLightPosition[" + iPointLightCount + "]", pt);
							m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("PointLightDiffuseColor[" + iPointLightCount + "]", light.m_diffuseColor.ToRawColor4());
							m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("PointLightSpecularColor[" + iPointLightCount + "]", light.m_specularColor.ToRawColor4());
							// The three attenuation terms are packed into one vector as x, y and
							// z.
							m_rd.CurrentEffectSetValue("PointLightAttn012[" + iPointLightCount + "]", new Vector3((float)light.m_dAttn0, (float)light.m_dAttn1, (float)light.m_dAttn2));
							++iPointLightCount;
						}
					}
				}
			}

			m_rd.CurrentEffectSetValue("DirectionalLightCount", iDirectionalLightCount);
			m_rd.CurrentEffectSetValue("PointLightCount", iPointLightCount);
			// The counts are written before the commit, so the shader only reads as many array
			// entries as were filled.
			m_rd.CurrentEffectCommitChanges();

			m_iEnabledDirectionalLightCount = iDirectionalLightCount;
			m_iEnabledPointLightCount = iPointLightCount;
		}

		internal void SuppressLightningFromEffect(bool suppress)
		{
			// Does nothing when there is no rendering device or no effect is loaded. Otherwise a
			// true argument turns specular off in the effect.
			if (m_rd == null || !m_rd.CurrentEffectLoaded())
				return;

			m_rd.CurrentEffectSetValue("SpecularEnabled", !suppress);
		}

		internal Vector3[] Get3DViewInsideCorners()
		{
			// Returns the eight corners of the active view's box, centred on the origin, with half
			// the width, height and depth as extents. The first four lie on the -Z face in the
			// order top-left, top-right, bottom-right, bottom-left, and corner i+4 is corner i on
			// the +Z face. With width 100, every X is ±50.
			return new Vector3[8] {
				new Vector3((float)-m_activeView3D.m_dimensions.m_dWidth / 2, (float)m_activeView3D.m_dimensions.m_dHeight / 2, (float)-m_activeView3D.m_dimensions.m_dDepth / 2),
					new Vector3((float)m_activeView3D.m_dimensions.m_dWidth / 2, (float)m_activeView3D.m_dimensions.m_dHeight / 2, (float)-m_activeView3D.m_dimensions.m_dDepth / 2),
					new Vector3((float)m_activeView3D.m_dimensions.m_dWidth / 2, (float)-m_activeView3D.m_dimensions.m_dHeight / 2, (float)-m_activeView3D.m_dimensions.m_dDepth / 2),
					new Vector3((float)-m_activeView3D.m_dimensions.m_dWidth / 2, (float)-m_activeView3D.m_dimensions.m_dHeight / 2, (float)-m_activeView3D.m_dimensions.m_dDepth / 2),
					new Vector3((float)-m_activeView3D.m_dimensions.m_dWidth / 2, (float)m_activeView3D.m_dimensions.m_dHeight / 2, (float)m_activeView3D.m_dimensions.m_dDepth / 2),
					new Vector3((float)m_activeView3D.m_dimensions.m_dWidth / 2, (float)m_activeView3D.m_dimensions.m_dHeight / 2, (float)m_activeView3D.m_dimensions.m_dDepth / 2),
					new Vector3((float)m_activeView3D.m_dimensions.m_dWidth / 2, (float)-m_activeView3D.m_dimensions.m_dHeight / 2, (float)m_activeView3D.m_dimensions.m_dDepth / 2),
					new Vector3((float)-m_activeView3D.m_dimensions.m_dWidth / 2, (float)-m_activeView3D.m_dimensions.m_dHeight / 2, (float)m_activeView3D.m_dimensions.m_dDepth / 2)
			};
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled away unless
		/// DRAW_DEBUG_OBJECTS is defined.
		/// </summary>
		[Conditional("DRAW_DEBUG_OBJECTS")]
		private void DrawDebugObjects()
		{
		}

		/// <summary>
		/// Draws a 2x2x2 red box at the camera target. The box is disposed and set to null after
		/// drawing, so each call builds it at the current target position.
		/// </summary>
		private void DrawCameraTargetPoint()
		{
			if (m_activeView3D.m_ddCamTargetPoint == null)
				m_activeView3D.m_ddCamTargetPoint = m_rd.MakeBoxDrawData3D(2, 2, 2, new Vector3((float)m_activeView3D.m_camera.m_target.m_dX, (float)m_activeView3D.m_camera.m_target.m_dY, (float)m_activeView3D.m_camera.m_target.m_dZ), ElvaRo.RenderingDefinitions.ColorRD.Red);

			var Lights = CreateRELightsList(m_activeView3D);
			m_rd.SetLighting(Lights, m_activeView3D.m_camera.m_vLocation);

			m_rd.SetTransform(TransformState.View, m_activeView3D.m_camera.m_viewMtx);
			m_rd.SetTransform(TransformState.Projection, m_activeView3D.m_camera.m_projectionMtx);

			m_rd.DrawWith3DDrawData(m_activeView3D.m_ddCamTargetPoint);

			m_rd.DisableLights();

			m_activeView3D.m_ddCamTargetPoint.Dispose();
			m_activeView3D.m_ddCamTargetPoint = null;
		}

		private void DrawFrameBox()
		{
			// Does nothing when no 3D view is set.
			if (m_view3D != null)
			{
				m_view3D.DrawFrameBox();
			}
		}

		/// <summary>
		/// Draws only the walls on one side of the series: closerThanSeries picks walls whose
		/// closest vertex is nearer to the camera than the series bounding box. Because one test is
		/// strict and the other is not, each wall belongs to exactly one side. With a threshold of
		/// 400, a wall at 399 is on the closer side and one at 400 on the other side. The values
		/// are squared distances.
		/// </summary>
		private void DrawWalls(bool closerThanSeries)
		{
			if (m_view3D.m_listWallsSorted == null || m_view3D.m_listWallsSorted.Count < 1)
				return;

			var Lights = CreateRELightsList(m_view3D);
			m_rd.SetLighting(Lights, m_view3D.m_camera.m_vLocation);
			m_rd.SetRenderState(RenderState.SpecularEnable, true);

			foreach (WallBase wall in m_view3D.m_listWallsSorted)
			{
				if (closerThanSeries)
				{
					// Fully transparent wall faces are skipped in the lit pass.
					if (wall.m_fClosestVertexDistanceSq < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !wall.m_bFullTransparent)
						DrawWall(wall);
				}
				else
				{
					if (wall.m_fClosestVertexDistanceSq >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq && !wall.m_bFullTransparent)
						DrawWall(wall);
				}
			}

			// Grids are drawn in a second pass without specular and with no material, after all
			// wall faces on this side. Their grids are still drawn for fully transparent walls.
			m_rd.SetMaterial(m_view3D.m_materialNone);
			m_rd.SetRenderState(RenderState.SpecularEnable, false);
			m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());

			foreach (WallBase wall in m_view3D.m_listWallsSorted)
			{
				if (closerThanSeries)
				{
					if (wall.m_fClosestVertexDistanceSq < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
						DrawWallGrids(wall);
				}
				else
				{
					if (wall.m_fClosestVertexDistanceSq >= m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
						DrawWallGrids(wall);
				}
			}

			// Lights are disabled only after both passes, because the grid pass runs with the wall
			// lighting still set.
			m_rd.DisableLights();
		}
	}
}
