/*
 * Draws parts of a 3D chart scene through the shared rendering device m_rd: lit polygons, walls, a
 * camera target marker, annotations with optional target crosshairs, and axes collected into
 * batched draw items. Each draw method sets its own view, projection, lighting, material and
 * render states on m_rd before drawing. Several methods then reset part of that state, for example
 * by disabling lights, restoring the default material or turning specular and Z testing off, so
 * later drawing does not inherit it. Transparent polygons are sorted by camera distance so that
 * farther ones are drawn first. amxrr writes every enabled light into the current effect as
 * indexed values and records how many of each kind it wrote, and amxrt returns the eight corners
 * of the active view's box.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using SharpDX;
using SharpDX.Mathematics.Interop;
using Binding = System.Windows.Data.Binding;
using Color = System.Windows.Media.Color;
using ComponentModel = System.ComponentModel;
using InputDevice = System.Windows.Input.InputDevice;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector
	{
		#region Methods

		#region Render Section

		/// <summary>
		/// Sorts the visible polygons of m_view3D into two lists by the alpha of their diffuse
		/// color, then draws the opaque list and afterwards the transparent list. The transparent
		/// list is sorted far to near, so transparent surfaces blend over the geometry already
		/// drawn. When neither list has a polygon, the method returns before any device state is
		/// touched.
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
						// Only full alpha counts as opaque. For example, A = 128 sends the polygon
						// to the transparent list, while A = 255 sends it to the opaque list.
						if (polygon.m_material.m_material.m_diffuseColor.A < 255)
							polygons3DTransparent.Add(polygon);
						else
							polygons3DOpaque.Add(polygon);
					}
				}
			}

			// Returning here skips both the state setup and the reset at the end of the method, so
			// the device is left exactly as it was found.
			if (polygons3DTransparent.Count + polygons3DOpaque.Count < 1)
				return;

			var Lights = amxrn(m_view3D);
			m_rd.SetLighting(Lights, m_view3D.m_camera.relativeViewPos);

			m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
			m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);

			m_rd.SetRenderState(RenderState.SpecularEnable, true);
			// Texture coordinates outside 0..1 wrap on all three axes for sampler stage 0.
			m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
			m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Wrap);
			m_rd.EnableAntiAlias(true);

			m_rd.SetTexture(0, -1);

			// ComparePolygonsByDistance returns 1 when its first polygon is nearer, so this
			// ascending sort puts the farthest polygon first. For example, with distances 5 and
			// 10, the polygon at 10 is placed before the one at 5.
			polygons3DTransparent.Sort(ComparePolygonsByDistance);

			int loopCount = 2;
			// Two passes, opaque then transparent; transparent polygons are drawn back to front.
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
					// Runs before the m_dd check below, so a polygon whose m_dd is null at that
					// point is skipped without drawing.
					if (polygon.mtyin)
						polygon.mtyqa();

					if (polygon.m_dd != null)
					{
						bool bOITBlending = false;
						// Receives both draw data objects and may set bOITBlending by ref.
						// RestoreOITBlending gets the same flag at the end of this polygon, so
						// each polygon's rendering mode is undone before the next polygon is
						// handled.
						PrepareItemRenderingMode(polygon, ref bOITBlending, new [] { polygon.m_dd, polygon.mtyzm }, true);

						// mtyzx is called with the view before the polygon's mtqck matrix is read
						// as the world transform.
						polygon.mtyzx(m_view3D);
						m_rd.SetTransform(TransformState.World, polygon.mtqck);

						// A highlighted polygon is drawn with a copy of its material. In the copy,
						// the emissive color is CalculateGradient of the original emissive color
						// toward the highlight color at 50, and every other component is copied
						// unchanged. For any highlight value other than Blink or Simple,
						// highlightColor stays as the original emissive color.
						if (polygon.IsHighlighted())
						{
							var originalMaterial = polygon.m_material.m_material;
							var highlightColor = originalMaterial.m_emissiveColor;
							if (polygon.m_mouseHighlight == Highlight.Blink)
							{
								// Counts one active effect for each blinking polygon drawn in this
								// call.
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
							newMaterial.m_emissiveColor = originalMaterial.m_emissiveColor.CalculateGradient(highlightColor, 50);
							newMaterial.m_fSpecularPower = originalMaterial.m_fSpecularPower;
							newMaterial.m_specularColor = originalMaterial.m_specularColor;

							m_rd.SetMaterial(newMaterial);
						}
						else
						{
							m_rd.SetMaterial(polygon.m_material.m_material);
						}

						// The two draw data objects are drawn with opposite cull modes: mtyzm with
						// clockwise culling first, then m_dd with counterclockwise culling.
						if (polygon.mtyzm != null)
						{
							m_rd.SetRenderState(RenderState.CullMode, Cull.Clockwise);
							m_rd.DrawWith3DDrawData(polygon.mtyzm);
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

			// Resets the world transform, specular, ambient, material and lights, so walls, axes
			// and annotations drawn later do not inherit the last polygon's settings.
			m_rd.SetTransform(TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(RenderState.SpecularEnable, false);
			m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialDefault);
			m_rd.DisableLights();
		}

		/// <summary>
		/// Maps each polygon's m_centerW from axis values to scene coordinates, using its own X
		/// axis (mtywy), Y axis (m_yAxis) and Z axis (mtyxa) with the view's width, height and
		/// depth. It then takes the straight-line distance of each point to the camera's
		/// relativeViewPos. The result is reversed from the usual order: 1 when p1 is nearer, -1
		/// when p1 is farther, and 0 when the distances are equal. For example, with the camera at
		/// (0,0,100), a centre at (0,0,0) is 100 away and a centre at (0,0,50) is 50 away, so the
		/// first gives -1 and is sorted ahead of the second.
		/// </summary>
		private int ComparePolygonsByDistance(Polygon3D p1, Polygon3D p2)
		{
			float fD1 = 0.0f;
			float fD2 = 0.0f;

			float p1x = (float)p1.mtywy.AxisValueToCoord(p1.m_centerW.X, m_view3D.m_dimensions.m_dWidth);
			float p1y = (float)p1.m_yAxis.AxisValueToCoord(p1.m_centerW.Y, m_view3D.m_dimensions.m_dHeight);
			float p1z = (float)p1.mtyxa.AxisValueToCoord(p1.m_centerW.Z, m_view3D.m_dimensions.m_dDepth);
			float p2x = (float)p2.mtywy.AxisValueToCoord(p2.m_centerW.X, m_view3D.m_dimensions.m_dWidth);
			float p2y = (float)p2.m_yAxis.AxisValueToCoord(p2.m_centerW.Y, m_view3D.m_dimensions.m_dHeight);
			float p2z = (float)p2.mtyxa.AxisValueToCoord(p2.m_centerW.Z, m_view3D.m_dimensions.m_dDepth);

			Vector3 vec1 = new Vector3(p1x, p1y, p1z);
			Vector3 vec2 = new Vector3(p2x, p2y, p2z);

			fD1 = Vector3.Distance(m_view3D.m_camera.relativeViewPos, vec1);
			fD2 = Vector3.Distance(m_view3D.m_camera.relativeViewPos, vec2);

			if (fD1 < fD2) return 1;
			else if (fD1 == fD2) return 0;
			else return -1;
		}

		/// <summary>
		/// Same ordering rule as ComparePolygonsByDistance, applied to rectangle centres: nearer returns 1, farther
		/// first after an ascending sort.
		/// </summary>
		private int CompareRectanglesByDistance(Rectangle3D r1, Rectangle3D r2)
		{
			// Each rectangle centre is mapped through its own X, Y and Z axis bindings, so
			// rectangles bound to different axes are still compared in the same scene space.
			float p1x = (float)r1.m_XAxisBinding3D.AxisValueToCoord(r1.m_center.X, m_view3D.m_dimensions.m_dWidth);
			float p1y = (float)r1.m_YAxisBinding3D.AxisValueToCoord(r1.m_center.Y, m_view3D.m_dimensions.m_dHeight);
			float p1z = (float)r1.m_ZAxisBinding3D.AxisValueToCoord(r1.m_center.Z, m_view3D.m_dimensions.m_dDepth);
			float p2x = (float)r2.m_XAxisBinding3D.AxisValueToCoord(r2.m_center.X, m_view3D.m_dimensions.m_dWidth);
			float p2y = (float)r2.m_YAxisBinding3D.AxisValueToCoord(r2.m_center.Y, m_view3D.m_dimensions.m_dHeight);
			float p2z = (float)r2.m_ZAxisBinding3D.AxisValueToCoord(r2.m_center.Z, m_view3D.m_dimensions.m_dDepth);

			Vector3 vec1 = new Vector3(p1x, p1y, p1z);
			Vector3 vec2 = new Vector3(p2x, p2y, p2z);

			float fD1 = Vector3.Distance(m_view3D.m_camera.relativeViewPos, vec1);
			float fD2 = Vector3.Distance(m_view3D.m_camera.relativeViewPos, vec2);

			if (fD1 < fD2)
				return 1;
			else if (fD1 == fD2)
				return 0;
			else
				return -1;
		}

		/// <summary>
		/// Writes every enabled light of v3d into the current effect under indexed parameter names.
		/// A directional light gets a normalized direction, a diffuse color and an ambient color. A
		/// point light gets a position, a diffuse color, an ambient color and its attenuation
		/// factors. Directional and point lights keep separate counters that both start at 0, so
		/// the first light of each kind uses index 0. Light types other than these two are skipped
		/// and use no index. With a null list, both counts of 0 are still written and committed.
		/// </summary>
		internal void amxrr(View3DBase v3d)
		{
			int iDIRLight = 0;
			int iPOLLight = 0;
			// The count fields are zeroed at the start and receive their final values only after
			// the commit.
			m_iEnabledDirectionalLightCount = 0;
			m_iEnabledPointLightCount = 0;

			//set light states
			if (v3d.m_listLights != null)
			{
				foreach (ElvaRo.WPF.ChartingMVVM.Views.View3D.Light3D lgt in v3d.m_listLights)
				{
					if (lgt.m_bEnabled)
					{
						if (lgt.m_type == LightType.Directional)
						{
							Vector3 vecSource = new Vector3((float)lgt.m_location.X, (float)lgt.m_location.Y, (float)lgt.m_location.Z);
							// When the light takes its location from the camera, the direction
							// runs from the camera to the target. For example, a camera at
							// (0,0,10) and a target at (0,0,0) give (0,0,-10), which normalizes to
							// (0,0,-1).
							if (lgt.m_bLocationFromCamera)
								vecSource = v3d.m_camera.relativeViewPos;
							Vector3 vec = new Vector3((float)lgt.m_target.X - vecSource.X, (float)lgt.m_target.Y - vecSource.Y, (float)lgt.m_target.Z - vecSource.Z);
							vec.Normalize();


                            // Each parameter name is a fixed prefix, then the light's index, then
                            // a suffix that is shared by every indexed parameter, so index i of
                            // each property belongs to the same light.
                            m_rd.CurrentEffectSetValue(tastd.anfys(45573) + iDIRLight.ToString() + tastd.anfys(45624), vec);

							m_rd.CurrentEffectSetValue(tastd.anfys(45626) + iDIRLight.ToString() + tastd.anfys(45624), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(lgt.m_ARGBdiff));
							m_rd.CurrentEffectSetValue(tastd.anfys(45656) + iDIRLight.ToString() + tastd.anfys(45624), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(lgt.m_ARGBamb));

							iDIRLight++;

						}
						if (lgt.m_type == LightType.PointOfLight)
						{
							Vector3 vecSourcePOL = new Vector3(
								(float)lgt.m_location.m_dX,
								(float)lgt.m_location.m_dY,
								(float)lgt.m_location.m_dZ);

							if (lgt.m_bLocationFromCamera)
								vecSourcePOL = v3d.m_camera.relativeViewPos;

							m_rd.CurrentEffectSetValue(tastd.anfys(45695)+ iPOLLight.ToString() + tastd.anfys(45624),vecSourcePOL );


							m_rd.CurrentEffectSetValue(tastd.anfys(45675)+ iPOLLight.ToString() + tastd.anfys(45624),ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(lgt.m_ARGBdiff));

							m_rd.CurrentEffectSetValue(tastd.anfys(45955)+ iPOLLight.ToString() + tastd.anfys(45624),ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(lgt.m_ARGBamb));


							// The three attenuation factors are packed as x, y and z in the order
							// m_dAttn0, m_dAttn1, m_dAttn2.
							m_rd.CurrentEffectSetValue(tastd.anfys(45988)+ iPOLLight.ToString() + tastd.anfys(45624),new Vector3((float)lgt.m_dAttn0, (float)lgt.m_dAttn1, (float)lgt.m_dAttn2));

							iPOLLight++;
						}
					}
				}
			}
			// The counts are written after the loop, so they equal the number of indexed entries
			// written; indices 0 to count-1 hold valid data for each kind.
			m_rd.CurrentEffectSetValue(tastd.anfys(46039),iDIRLight);
			m_rd.CurrentEffectSetValue(tastd.anfys(46029),iPOLLight);

			// All values set above are committed together in one call.
			m_rd.CurrentEffectCommitChanges();
			m_iEnabledDirectionalLightCount = iDIRLight;
			m_iEnabledPointLightCount = iPOLLight;
		}

		/// <summary>
		/// Writes the negation of bState to an effect parameter; passing true writes false. It does
		/// nothing when there is no device or no loaded effect.
		/// </summary>
		internal void amxrs(bool bState)
		{
			if (m_rd == null || !m_rd.CurrentEffectLoaded())
				return;
			m_rd.CurrentEffectSetValue(tastd.anfys(46077),!bState);
		}
		#endregion //Render Section

		#region Util
		/// <summary>
		/// Returns the corners of a box centred at the origin with half-extents of width/2,
		/// height/2 and depth/2 from the active view. Indices 0 to 3 lie at z = -depth/2 and
		/// indices 4 to 7 at z = +depth/2. Each group runs (-x,+y), (+x,+y), (+x,-y), (-x,-y). For
		/// example, a width of 100 puts every x at -50 or +50.
		/// </summary>
		internal Vector3[] amxrt()
		{
			Vector3[] vOverAllBox = new Vector3[8];
			vOverAllBox[0] = new Vector3((float)(-m_activeView3D.m_dimensions.m_dWidth / 2.0f), (float)(m_activeView3D.m_dimensions.m_dHeight / 2.0f), (float)(-m_activeView3D.m_dimensions.m_dDepth / 2.0f));
			vOverAllBox[1] = new Vector3((float)(m_activeView3D.m_dimensions.m_dWidth / 2.0f), (float)(m_activeView3D.m_dimensions.m_dHeight / 2.0f), (float)(-m_activeView3D.m_dimensions.m_dDepth / 2.0f));
			vOverAllBox[2] = new Vector3((float)(m_activeView3D.m_dimensions.m_dWidth / 2.0f), (float)(-m_activeView3D.m_dimensions.m_dHeight / 2.0f), (float)(-m_activeView3D.m_dimensions.m_dDepth / 2.0f));
			vOverAllBox[3] = new Vector3((float)(-m_activeView3D.m_dimensions.m_dWidth / 2.0f), (float)(-m_activeView3D.m_dimensions.m_dHeight / 2.0f), (float)(-m_activeView3D.m_dimensions.m_dDepth / 2.0f));

			vOverAllBox[4] = new Vector3((float)(-m_activeView3D.m_dimensions.m_dWidth / 2.0f), (float)(m_activeView3D.m_dimensions.m_dHeight / 2.0f), (float)(m_activeView3D.m_dimensions.m_dDepth / 2.0f));
			vOverAllBox[5] = new Vector3((float)(m_activeView3D.m_dimensions.m_dWidth / 2.0f), (float)(m_activeView3D.m_dimensions.m_dHeight / 2.0f), (float)(m_activeView3D.m_dimensions.m_dDepth / 2.0f));
			vOverAllBox[6] = new Vector3((float)(m_activeView3D.m_dimensions.m_dWidth / 2.0f), (float)(-m_activeView3D.m_dimensions.m_dHeight / 2.0f), (float)(m_activeView3D.m_dimensions.m_dDepth / 2.0f));
			vOverAllBox[7] = new Vector3((float)(-m_activeView3D.m_dimensions.m_dWidth / 2.0f), (float)(-m_activeView3D.m_dimensions.m_dHeight / 2.0f), (float)(m_activeView3D.m_dimensions.m_dDepth / 2.0f));

			return vOverAllBox;
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled only where the
		/// DRAW_DEBUG_OBJECTS symbol is defined.
		/// </summary>
		[Conditional("DRAW_DEBUG_OBJECTS")]
		private void DrawDebugObjects()
		{
		}
		#endregion //Util

		#region Draw Dorffle

		/// <summary>
		/// Draws a red 2×2×2 box at the camera target. The box's draw data is built once and cached
		/// on the active view, so it stays where the target was when it was built until
		/// m_ddCamTargetPoint is cleared. Lighting, view and projection are set before the draw,
		/// and lights are disabled afterwards.
		/// </summary>
		private void DrawCameraTargetMarker() //Dorffle
		{
			if (m_activeView3D.m_ddCamTargetPoint == null)
				m_activeView3D.m_ddCamTargetPoint = m_rd.MakeBoxDrawData3D(2.0f, 2.0f, 2.0f, new Vector3((float)m_activeView3D.m_camera.m_target.m_dX, (float)m_activeView3D.m_camera.m_target.m_dY, (float)m_activeView3D.m_camera.m_target.m_dZ), ColorRD.Red);

			ElvaRo.WPF.BindableCharting.RDLight3DList listPol = amxrn(m_activeView3D);
			m_rd.SetLighting(listPol, m_activeView3D.m_camera.relativeViewPos);

			m_rd.SetTransform(TransformState.View, m_activeView3D.m_camera.matView);
			m_rd.SetTransform(TransformState.Projection, m_activeView3D.m_camera.matProjection);


			m_rd.DrawWith3DDrawData(m_activeView3D.m_ddCamTargetPoint);
			m_rd.DisableLights();
		}
		#endregion //Draw Dorffle

		#region Draw Walls

		/// <summary>
		/// Does nothing when m_view3D is null.
		/// </summary>
		private void DrawFrameBox()
		{
			m_view3D?.amxrw();
		}

		/// <summary>
		/// Draws only the walls on one side of the series. A wall counts as behind when its
		/// m_vDistanceCamera is less than m_fSeriesBoundingBoxClosestDistanceSq, so one call with
		/// true and one with false together cover every wall once. The first loop draws the wall
		/// surfaces. The device is then reset, and the second loop draws grid lines for the same
		/// set of walls.
		/// </summary>
		private void DrawWalls(bool bBehindSeries)
		{
			if (m_view3D.m_listWalls == null || m_view3D.m_listWalls.Count < 1)
				return;

			ElvaRo.WPF.BindableCharting.RDLight3DList listPol = amxrn(m_view3D);

			m_rd.SetLighting(listPol, m_view3D.m_camera.relativeViewPos);

			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);

			if (m_view3D.m_listWalls != null) //ORTHO WALLS
			{
				foreach (var w in m_view3D.m_listWalls)
				{
					bool bB = (w.m_vDistanceCamera < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);
					// Equivalent to bBehindSeries == bB. For example, a wall at distance 40 with a
					// closest series distance of 50 gives bB true, so it is drawn only in the call
					// with true.
					if ((bBehindSeries && bB) || (!bBehindSeries && !bB))
					{
						// A fully transparent wall skips its surface here but still gets its grid
						// lines in the second loop.
						if (!w.m_bFullTransparent)
							RenderWall(w);
					}
				}
			}

			#region Own background opaque objects
			// Resets material, specular and ambient between the two loops, so the grid lines do
			// not take the last wall's material.
			m_rd.SetMaterial(m_view3D.m_materialDefault);
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.ToArgb());
			#endregion


			#region Render Transparent Walls
			if (m_view3D.m_listWalls != null)//ORTHO WALLS
			{
				foreach (var w in m_view3D.m_listWalls)
				{
					bool bB = (w.m_vDistanceCamera < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);
					if ((bBehindSeries && bB) || (!bBehindSeries && !bB))
					{
						RenderWallGridLines(w);
					}
				}
			}
			#endregion

			m_rd.DisableLights();
		}
		#endregion //Draw Walls


		#region Draw Dimensions

		/// <summary>
		/// Takes the annotation list of whichever view is active, either m_view3D or m_viewPie3D;
		/// any other active view reports a warning and returns without drawing. Each non-null,
		/// visible annotation is collected and has its owners set. The text items of all
		/// annotations go into one batch that is drawn once at the end.
		/// </summary>
		private void DrawAnnotations3D(RectangleRD rdViewportRect)
		{
			List<Annotation3DBase> listAnnotations = new List<Annotation3DBase>();
			if (m_activeView3D == m_view3D)
			{
				int iAnnoCount = m_view3D.m_listAnnotations != null ? m_view3D.m_listAnnotations.Count : 0;
				for (int k = 0; k < iAnnoCount; k++)
				{
					if (m_view3D.m_listAnnotations[k] != null)
					{
						m_view3D.m_listAnnotations[k].SetSubNodeOwners(m_view3D);
					}

					if (m_view3D.m_listAnnotations[k] != null && m_view3D.m_listAnnotations[k].Visible)
						listAnnotations.Add(m_view3D.m_listAnnotations[k]);
				}
			}
			else if (m_activeView3D == m_viewPie3D)
			{
				int iAnnoCount = m_viewPie3D.m_listAnnotations != null ? m_viewPie3D.m_listAnnotations.Count : 0;
				for (int k = 0; k < iAnnoCount; k++)
				{
					if (m_viewPie3D.m_listAnnotations[k] != null)
					{
						m_viewPie3D.m_listAnnotations[k].SetSubNodeOwners(m_viewPie3D);
					}

					if (m_viewPie3D.m_listAnnotations[k] != null && m_viewPie3D.m_listAnnotations[k].Visible)
						listAnnotations.Add(m_viewPie3D.m_listAnnotations[k]);
				}
			}
			else
			{
				HandleChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, rdViewportRect, tastd.anfys(46057), null, false, null);
				return;
			}

			// After the checks above, v3d is the active view, since the only other case has
			// already returned.
			View3DBase v3d;
			if (m_activeView3D != m_viewPie3D)
				v3d = m_view3D;
			else
				v3d = m_viewPie3D;

			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listAnnoTransformations = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			foreach (Annotation3DBase ann in listAnnotations)
			{

				if (ann != null)
				{
					ann.SetSubNodeOwners(v3d);
				}
				// A selected annotation, or one whose crosshair is On, has its cached crosshair
				// draw data cleared so that UpdateTargetCrosshair rebuilds it below when the
				// crosshair applies.
				if (ann.m_interactionState == UserInteractiveObject.InteractionState.Selected || ann.m_eTargetCrosshair == ElvaRo.WPF.ChartingMVVM.TargetCrossHair.On)
				{
					ann.m_ddTargetProjection = null;
				}
				// The first dirty flag triggers a recalculation of the location and crosshair
				// before drawing.
				if (ann.m_aIsDrawDataDirty[0])
				{
					ann.UpdateLocationAndCrosshair();
				}

				// The clip rectangle is cleared for each annotation before anything is drawn.
				m_rd.SetClipRect(RectangleRD.Empty);

				// A crosshair applies only when it is not Off and the target is given in axis
				// values. It is drawn when set On, or when set Auto and the annotation is in the
				// Drag, Selected or Release state, or in IdleOver with m_bShowCrosshairOnIdle set.
				if (ann.m_eTargetCrosshair != TargetCrossHair.Off && ann.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
				{
					if (ann.m_ddTargetProjection == null)
						ann.UpdateTargetCrosshair();

					if (ann.m_eTargetCrosshair == ElvaRo.WPF.ChartingMVVM.TargetCrossHair.On
						|| (ann.m_eTargetCrosshair == ElvaRo.WPF.ChartingMVVM.TargetCrossHair.Auto && ((ann.m_bShowCrosshairOnIdle && ann.m_interactionState == UserInteractiveObject.InteractionState.IdleOver)
							|| ann.m_interactionState == UserInteractiveObject.InteractionState.Drag
							|| ann.m_interactionState == UserInteractiveObject.InteractionState.Selected
							|| ann.m_interactionState == ElvaRo.WPF.ChartingMVVM.UserInteractiveObject.InteractionState.Release)))
					{
						// The crosshair is drawn in 3D with Z testing inside the view's margin
						// area. Afterwards the viewport goes back to rdViewportRect, the
						// projection is recalculated and reapplied, and InitializeXYDraw is called
						// before the annotation itself is drawn.
						RectangleRD rdOldViewport = v3d.m_rectfMarginArea;
						v3d.CalcCameraProjectionScaling();
						m_rd.PrepareFor3D(false);
						m_rd.SetViewAndProjectionMatrix(v3d.m_camera.matViewProjection);
						m_rd.SetTransform(TransformState.World, Matrix.Identity);
						m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, true);

						m_rd.SetViewPort(rdOldViewport);
						m_rd.DrawWithDrawData(ann.m_ddTargetProjection);
						m_rd.SetViewPort(rdViewportRect);

						v3d.CalcCameraProjectionScaling();
						m_rd.SetViewAndProjectionMatrix(v3d.m_camera.matViewProjection);
						m_rd.InitializeXYDraw();
					}
				}

				DrawAnnotation(ann, listAnnoTransformations);
			}

			// All annotation text items are drawn in one batch, then disposed and cleared.
			m_rd.DrawRotatedStringBatch(listAnnoTransformations, false);
			listAnnoTransformations.DisposeAllAndClear();

            // Z testing may have been turned on by a crosshair draw, so it is switched off here.
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);
        }
        #endregion //Draw Dimensions

        #region Draw Axes

        /// <summary>
        /// Prepares the device for axis drawing: no lights, the active view's camera matrices, no
        /// culling and the default material. Draw3DAxis is called for each visible axis among the
        /// six primary and secondary X, Y and Z axes of m_view3D. Its outputs are grouped so that
        /// the returned list holds all major grids first, then minor grids and axis guides, then
        /// minor and major ticks.
        /// </summary>
        private void DrawAxes3D(out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listEngineAxes)
        {
            m_rd.DisableLights();
            m_rd.SetTransform(TransformState.View, m_activeView3D.m_camera.matView);
            m_rd.SetTransform(TransformState.Projection, m_activeView3D.m_camera.matProjection);
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
            m_rd.SetMaterial(m_activeView3D.m_materialDefault);

            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listEngineAxesAdded = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listEngineAxesForeground = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listEngineAxesBackground = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

            {

                // These out variables are overwritten by every Draw3DAxis call, and null results
                // are skipped when the groups are filled.
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem gmAxisGuides = null;
                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listAxesMajorGrids = null;
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem gmTempTickMajor = null;
                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listAxesMinorGrids = null;
                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> gmTempTickMinor = null;
                #region Primary X

                if (m_view3D.m_XAxisPrimary3D.m_bVisible)
                {
                    Draw3DAxis(m_view3D.m_XAxisPrimary3D, out listAxesMajorGrids, out gmAxisGuides, out listAxesMinorGrids, out gmTempTickMajor, out gmTempTickMinor);

                    if (listAxesMajorGrids != null)
                        listEngineAxesAdded.AddRange(listAxesMajorGrids);
                    if (listAxesMinorGrids != null)
                        listEngineAxesForeground.AddRange(listAxesMinorGrids);
                    if (gmAxisGuides != null)
                        listEngineAxesForeground.Add(gmAxisGuides);
                    if (gmTempTickMinor != null)
                        listEngineAxesBackground.AddRange(gmTempTickMinor);
                    if (gmTempTickMajor != null)
                        listEngineAxesBackground.Add(gmTempTickMajor);
                }

                #endregion

                #region Secondary X

                if (m_view3D.m_XAxisSecondary3D.m_bVisible)
                {
                    Draw3DAxis(m_view3D.m_XAxisSecondary3D, out listAxesMajorGrids, out gmAxisGuides, out listAxesMinorGrids, out gmTempTickMajor, out gmTempTickMinor);

                    if (listAxesMajorGrids != null)
                        listEngineAxesAdded.AddRange(listAxesMajorGrids);
                    if (listAxesMinorGrids != null)
                        listEngineAxesForeground.AddRange(listAxesMinorGrids);
                    if (gmAxisGuides != null)
                        listEngineAxesForeground.Add(gmAxisGuides);
                    if (gmTempTickMinor != null)
                        listEngineAxesBackground.AddRange(gmTempTickMinor);
                    if (gmTempTickMajor != null)
                        listEngineAxesBackground.Add(gmTempTickMajor);
                }

                #endregion

                #region Primary Y

                if (m_view3D.m_YAxisPrimary3D.m_bVisible)
                {
                    Draw3DAxis(m_view3D.m_YAxisPrimary3D, out listAxesMajorGrids, out gmAxisGuides, out listAxesMinorGrids, out gmTempTickMajor, out gmTempTickMinor);

                    if (listAxesMajorGrids != null)
                        listEngineAxesAdded.AddRange(listAxesMajorGrids);
                    if (listAxesMinorGrids != null)
                        listEngineAxesForeground.AddRange(listAxesMinorGrids);
                    if (gmAxisGuides != null)
                        listEngineAxesForeground.Add(gmAxisGuides);
                    if (gmTempTickMinor != null)
                        listEngineAxesBackground.AddRange(gmTempTickMinor);
                    if (gmTempTickMajor != null)
                        listEngineAxesBackground.Add(gmTempTickMajor);
                }

                #endregion

                #region Secondary Y

                if (m_view3D.m_YAxisSecondary3D.m_bVisible)
                {
                    Draw3DAxis(m_view3D.m_YAxisSecondary3D, out listAxesMajorGrids, out gmAxisGuides, out listAxesMinorGrids, out gmTempTickMajor, out gmTempTickMinor);

                    if (listAxesMajorGrids != null)
                        listEngineAxesAdded.AddRange(listAxesMajorGrids);
                    if (listAxesMinorGrids != null)
                        listEngineAxesForeground.AddRange(listAxesMinorGrids);
                    if (gmAxisGuides != null)
                        listEngineAxesForeground.Add(gmAxisGuides);
                    if (gmTempTickMinor != null)
                        listEngineAxesBackground.AddRange(gmTempTickMinor);
                    if (gmTempTickMajor != null)
                        listEngineAxesBackground.Add(gmTempTickMajor);
                }

                #endregion

                #region Primary Z

                if (m_view3D.m_ZAxisPrimary3D.m_bVisible)
                {
                    Draw3DAxis(m_view3D.m_ZAxisPrimary3D, out listAxesMajorGrids, out gmAxisGuides, out listAxesMinorGrids, out gmTempTickMajor, out gmTempTickMinor);

                    if (listAxesMajorGrids != null)
                        listEngineAxesAdded.AddRange(listAxesMajorGrids);
                    if (listAxesMinorGrids != null)
                        listEngineAxesForeground.AddRange(listAxesMinorGrids);
                    if (gmAxisGuides != null)
                        listEngineAxesForeground.Add(gmAxisGuides);
                    if (gmTempTickMinor != null)
                        listEngineAxesBackground.AddRange(gmTempTickMinor);
                    if (gmTempTickMajor != null)
                        listEngineAxesBackground.Add(gmTempTickMajor);
                }

                #endregion

                #region Secondary Z

                if (m_view3D.m_ZAxisSecondary3D.m_bVisible)
                {
                    Draw3DAxis(m_view3D.m_ZAxisSecondary3D, out listAxesMajorGrids, out gmAxisGuides, out listAxesMinorGrids, out gmTempTickMajor, out gmTempTickMinor);

                    if (listAxesMajorGrids != null)
                        listEngineAxesAdded.AddRange(listAxesMajorGrids);
                    if (listAxesMinorGrids != null)
                        listEngineAxesForeground.AddRange(listAxesMinorGrids);
                    if (gmAxisGuides != null)
                        listEngineAxesForeground.Add(gmAxisGuides);
                    if (gmTempTickMinor != null)
                        listEngineAxesBackground.AddRange(gmTempTickMinor);
                    if (gmTempTickMajor != null)
                        listEngineAxesBackground.Add(gmTempTickMajor);
                }

                #endregion
            }

            // The order of appending sets the order of the returned list: major grids, then the
            // foreground group, then the background group.
            if (listEngineAxesForeground != null)
                listEngineAxesAdded.AddRange(listEngineAxesForeground);
            if (listEngineAxesBackground != null)
                listEngineAxesAdded.AddRange(listEngineAxesBackground);

            listEngineAxes = listEngineAxesAdded;
            // Culling is set back to counterclockwise, the same mode DrawPolygons3D uses for m_dd.
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);

        }

        #endregion

        #endregion //Methods
    }
}
