/*
 * Draws the 3D series of a chart view through the render device m_rd: point-line series, bar
 * series, mesh models, and the titles and labels that go with them. Each routine first rebuilds
 * any series or model flagged nvjqu (or lacking geometry) by calling ysrit with the view. It then
 * loads the camera's view and projection matrices, draws, and finishes by restoring default
 * states: the identity world matrix, the view's default material nvjsv, and flags ejarl and ejasl.
 * Blink highlighting in every routine increments the shared counter oapcf and draws with oapbn.
 * Point-line titles are returned to the caller as text elements, while bar labels and titles are
 * drawn at once through RenderTextBase.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.View3D;
using SharpDX;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LanneRen
	{
		#region Series 3D rendering

		/// <summary>
		/// Draws points first, then line strokes and thick-line segments, then the title
		/// background. pr is always a new list. It stays empty unless the series is visible and its
		/// title is drawn, and then it holds the title's shadow elements ahead of the title
		/// element. The three adders are only passed on to SetPointShaderConstants on the dx11
		/// path.
		/// </summary>
		private void RenderPointLineSeries3D(PointLineSeries3D pl, out List<tcwui> pr, int widthAdder, int heightAdder, int depthAdder)
		{
			pr = new List<tcwui>();

			if (pl.m_bVisible)
			{
				#region Handle undone operations
				// After the rebuild the cached title size is cleared, so the title section below
				// measures its text again.
				if (pl.nvjqu)
				{
					pl?.ysrit(m_view3D);
					pl.ufsma();
					pl.m_title.nvjtv = RectangleRD.Empty;
				}
				#endregion Handle undone operations

				// The camera matrices must be set before any draw call below.
				m_rd.mcrou(tcwsj.rwsgq, m_view3D.m_camera.nvjop);
				m_rd.mcrou(tcwsj.rwsgr, m_view3D.m_camera.nvjos);
				m_rd.mcroh(m_view3D.nvjsv);

				m_rd.mcrom(tcwse.ejaqw, tcwso.fijfy);
				m_rd.mcrom(tcwse.ejare, tcwsg.dpajl);

				qbtzi(false);

				#region Point Visualization

				if (pl.m_bPointsVisible && pl.m_pointStyle != null)
				{
					// Both the 2D shape type and a non-null 2D shape are needed; a 2D type with a
					// null shape takes the 3D branch.
					bool shape2D = (pl.m_pointStyle.m_shapeType == ShapeType.Shape2D) && (pl.m_pointStyle.m_shape2D != null);
					RenderingEngineBase.mkenu pointsMaterial = pl.m_material.nvjns;
					// cfruk is overwritten for highlighting below. The saved value is written back
					// after drawing, on the 3D-shape path only.
					ColorRD prevSeriesColor = pointsMaterial.cfruk;
					bool dx11 = m_rd.mcrka() == 9;

					#region Handle mouse highlight

					if (pl.IsHighlighted())
					{
						// Handle highlighting
						ColorRD highlightColor;

						if (pl.m_mouseHighlight == Highlight.Blink)
						{
							//blink effect
							pl.nvjfa = true;
							oapcf++;

							highlightColor = oapbn;
						}
						else if (pl.m_mouseHighlight == Highlight.Simple)
						{
							pl.nvjfa = true;
							highlightColor = tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
						}
						else
						{
							pl.nvjfa = false;
							highlightColor = pointsMaterial.cfruk;
						}

						// The highlight is mixed in with vhurk at 50. Without dx11 the material is
						// bound here; with dx11 it reaches the GPU through SetPointShaderConstants
						// instead.
						pointsMaterial.cfruk = pointsMaterial.cfruk.vhurk(highlightColor, 50);
						if (!dx11)
						{
							m_rd.mcroh(pointsMaterial);
						}
					}
					else
					{
						pl.nvjfa = false;
						// Unhighlighted points get a cfruk with every ARGB component at 0.
						pointsMaterial.cfruk = ColorRD.FromArgb(0, 0, 0, 0);
						if (!dx11)
						{
							//individual colors
							if (pl.m_bIndividualPointColors && pl.m_pointsType != PointsType3D.CompactPoints)
							{
								m_view3D.nvjsx.cfrum = pointsMaterial.cfrum;
								m_rd.mcroh(m_view3D.nvjsx);
							}
							else
							{
								m_rd.mcroh(pointsMaterial);
							}
						}
					}

					#endregion Handle mouse highlight

					// 2D shapes use an identity world matrix with ejarl off. Bitmap shapes pick
					// linear or no filtering on sampler 0 from the antialiasing option.
					if (shape2D)
					{
						m_rd.mcrou(tcwsj.rwsha, m_mtxIdentity);

						m_rd.mcrom(tcwse.ejarl, false);
						m_rd.mcrom(tcwse.ejasl, ColorRD.Black.vhurj());

						if (!pl.IsHighlighted())
						{
							m_rd.mcroh(m_view3D.nvjsv);
						}

						if (pl.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
						{
							if (pl.m_pointStyle.m_shape2D.m_bAntialiasing)
							{
								m_rd.mcrop(0, SamplerState.MinFilter, TextureFilter.Linear);
								m_rd.mcrop(0, SamplerState.MagFilter, TextureFilter.Linear);
							}
							else
							{
								m_rd.mcrop(0, SamplerState.MinFilter, TextureFilter.None);
								m_rd.mcrop(0, SamplerState.MagFilter, TextureFilter.None);
							}
						}

						m_rd.mcrom(tcwse.ejare, tcwsg.dpajj);
					}
					else
					{
						// 3D shapes get the lights from qbtzd with the camera position, and ejarj
						// set from nvkgs.
						m_rd.mcrog(qbtzd(m_view3D), m_view3D.m_camera.nvjor);
						m_rd.mcrom(tcwse.ejarj, pl.nvkgs);
						m_rd.mcrou(tcwsj.rwsha, m_mtxIdentity);

						m_rd.mcrom(tcwse.ejare, tcwsg.dpajl);
					}


					// ejarl is on only for 3D shapes, which undoes the false set in the 2D branch.
					m_rd.mcrom(tcwse.ejarl, !shape2D);

					#region Handle highlight EffectFlag for DxW

					// With dx11, the constants must be written and mcrhj and mcrhk(0) called
					// before the draw.
					if (dx11)
					{
						SetPointShaderConstants(pl, widthAdder, heightAdder, depthAdder, pointsMaterial);

						m_rd.mcrhj();
						m_rd.mcrhk(0);
					}

					#endregion Handle highlight EffectFlag for DxW

					// ShaderApproximation only needs the mcrqo call after drawing.
					// OrderingTriangles re-sorts the point geometry against the camera, and only
					// while nvkhi is set. Unordered does nothing.
					bool handleTransparency = false;

					switch (pl.m_transparencyRenderMode)
					{
						case TransparencyRenderMode.ShaderApproximation:
							{
								handleTransparency = true;
							}
							break;
						case TransparencyRenderMode.OrderingTriangles:
							{
								if (pl.nvkhi)
								{
									m_rd.mcrql(pl.nvkhc, m_view3D.m_camera.nvjor);
								}
							}
							break;
						case TransparencyRenderMode.Unordered: { } break;
					}

					qbuak(pl);

					// qbuak runs right before each series draw call, here and for the lines.
					m_rd.mcrjd(pl.nvkhc);

					if (dx11)
					{
						m_rd.mcrhn();
						m_rd.mcrhm();

						// The dx11 path resets this named color constant to all zeros after the
						// draw, so the highlight value is not left on the effect.
						m_rd.mcrhy(tcxcn.pwimw(24133), new RawColor4(0.0f, 0.0f, 0.0f, 0.0f));

					}


					// 2D shapes restore the cull mode. 3D shapes get their saved color back and
					// ejarj on again. mcrhq(null) clears the effect that SetPointShaderConstants
					// installed.
					if(shape2D)
                    {
						m_rd.mcrom(tcwse.ejare, tcwsg.dpajl);

					}
					else
                    {
						pointsMaterial.cfruk = prevSeriesColor;
						m_rd.mcrom(tcwse.ejarj, true);
					}
					m_rd.mcrhq(null);

                    if (handleTransparency)
                    {
						m_rd.mcrqo();
					}
				}

				#endregion Point Visualization

				#region Line Visualization

				// Lines need a style and the stroke geometry nvjxb; otherwise this section is
				// skipped.
				if (pl.m_bLineVisible && pl.m_lineStyle != null && pl.nvjxb != null)
				{
					bool pp = false;

					#region Handle mouse highlight
					ColorRD c = pl.m_lineStyle.nvjes;

					// Line highlighting also applies when the series is the view's nvjjj.njfqu
					// object. pp records whether the stroke color changed, so it can be undone
					// after drawing. Highlight modes other than Blink and Simple leave c and pp as
					// they are.
					if (pl == m_view3D.nvjjj.njfqu || pl.IsHighlighted())
					{
						// Handle highlighting
						if (pl.m_mouseHighlight == Highlight.Blink)
						{
							//blink effect
							oapcf++;

							c = oapbn;
							pp = true;
						}
						else if (pl.m_mouseHighlight == Highlight.Simple)
						{
							c = c.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50);
							pp = true;
						}
					}

					// The style itself is never changed, so this is the unhighlighted stroke color
					// even when c was altered.
					ColorRD prevSeriesColor = pl.m_lineStyle.nvjes;

					if (pp)
					{
						m_rd.mcrgh(pl.nvjxb, c);
					}

					#endregion Handle mouse highlight

					// mcrjl gets true only for Normal antialiasing. For None it is set back to
					// true after drawing.
					m_rd.mcrjl(pl.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

					// ss copies the series material but takes c as cfruj. Below, only ss.cfruj is
					// read, as the color of each thick segment.
					RenderingEngineBase.mkenu ss = new RenderingEngineBase.mkenu();
					ss.cfrui = pl.m_material.nvjns.cfrui;
					ss.cfruj = c;
					ss.cfrum = pl.m_material.nvjns.cfrum;

					ss.cfruk = pl.m_material.nvjns.cfruk;
					ss.cfrul = pl.m_material.nvjns.cfrul;


					bool enableShading = pl.m_lineStyle.m_enumLineOptimization == LineOptimization.NormalWithShading;

					qbubc(enableShading);

					m_rd.mcroh(m_view3D.nvjsv);

					bool handleTransparency = false;

					switch (pl.m_transparencyRenderMode)
					{
						case TransparencyRenderMode.ShaderApproximation:
							{
								handleTransparency = true;
							}
							break;
						case TransparencyRenderMode.OrderingTriangles:
							{
								if (pl.nvkhi)
								{
									m_rd.mcrql(pl.nvjxb, m_view3D.m_camera.nvjor);
								}
							}
							break;
						case TransparencyRenderMode.Unordered: { } break;
					}


					// Cleared only after both point and line geometry had the chance to re-sort.
					// If lines are not drawn, the flag stays set.
					pl.nvkhi = false;

					qbuak(pl);
					m_rd.mcrjd(pl.nvjxb);


					// Multi-color lines free their draw data through FreeDrawData rather than
					// having the stroke color set back.
					if (pp)
					{
						if (pl.m_bMultiColorLine)
						{
							pl.FreeDrawData();
						}
						else
						{
							//reset to strokes
							m_rd.mcrgh(pl.nvjxb, prevSeriesColor);
						}
					}

					#region Line Thickness (> 1)

					// Thick segments need an optimization other than Normal, a Solid pattern and a
					// non-empty nvkhb. Each nvkhb entry is a world matrix under which the one mesh
					// nvkgz is drawn.
					if (pl.m_lineStyle.m_enumLineOptimization != LineOptimization.Normal &&
						pl.m_lineStyle.m_enumPattern == LinePattern.Solid &&
						pl.nvkhb != null && pl.nvkhb.Length > 0)
					{
						if (pl.m_bMultiColorLine)
						{
							for (int i = 0; i < pl.nvkhb.Length; i++)
							{
								m_rd.mcrou(tcwsj.rwsha, pl.nvkhb[i]);
								// nvkhe[i].Index picks the point whose color paints segment i. For
								// example, with Points and Index 5 the segment takes
								// m_points[5].Color. Highlighting overrides this, and other point
								// types keep the previous ss.cfruj.
								int n = pl.nvkhe[i].Index;

								if (pp)
								{
									ss.cfruj = c;
								}
								else if (pl.m_pointsType == PointsType3D.Points)
								{
									ss.cfruj = tcwxo.hqdsx(pl.m_points[n].Color);
								}
								else if (pl.m_pointsType == PointsType3D.CompactPointsColor)
								{
									ss.cfruj = ColorRD.FromArgb(pl.m_pointsCompactColored[n].Color);
								}

								m_rd.mcroh(m_view3D.nvjsv);
								m_rd.mcrgh(pl.nvkgz, ss.cfruj);

								//render triangle
								m_rd.mcrin(pl.nvkgz);
							}
						}
						else
						{
							// A single-color line is recolored once before the loop and restored
							// once after it, and only while highlighted.
							if (pp)
							{
								//render all triangles with the same color
								m_rd.mcrgh(pl.nvkgz, c);
							}
							for (int i = 0; i < pl.nvkhb.Length; i++)
							{
								m_rd.mcrou(tcwsj.rwsha, pl.nvkhb[i]);
								m_rd.mcrin(pl.nvkgz);
							}
							if (pp)
							{
								m_rd.mcrgh(pl.nvkgz, prevSeriesColor);
							}
						}
					}

					#endregion Line Thickness (> 1)

					if (pl.m_lineStyle.m_enumAntiAliasing == LineAntialias.None)
					{
						m_rd.mcrjl(true);
					}

					if (handleTransparency)
					{
						m_rd.mcrqo();
					}

				}
				#endregion Line Visualization

				#region Render identity matrix

				// return to default states
				m_rd.mcrou(tcwsj.rwsha, m_mtxIdentity);

				// Default states are restored so the next series starts from the identity world
				// matrix and the default material.
				m_rd.mcrom(tcwse.ejarl, false);
				m_rd.mcrom(tcwse.ejasl, ColorRD.Black.vhurj());

				m_rd.mcroh(m_view3D.nvjsv);

				#endregion

				#region Series Title

				// The title's world offset is projected to screen pixels and truncated to
				// integers. Its text size is measured only while the cached rectangle is empty.
				if (pl.m_title.m_bVisible && !string.IsNullOrEmpty(pl.m_title.m_strTitleText))
				{
					Vector3 worldOffset = new Vector3((float)(pl.m_title.m_worldOffset.X), (float)(pl.m_title.m_worldOffset.Y), (float)(pl.m_title.m_worldOffset.Z));
					Vector2 screenPointLT = m_view3D.kisos(worldOffset, false);
					PointInt screenPoint = new PointInt((int)(screenPointLT.X), (int)(screenPointLT.Y));

					if (pl.m_title.nvjtv.IsEmpty)
					{
						pl.m_title.nvjtv = oapfv(pl.m_title.m_strTitleText, pl.m_title.nvjet);
					}

					// The element takes the cached size by ref. Shadow elements go first in pr, so
					// they are drawn beneath the text.
					tcwui titleElement = new tcwui(pl.m_title, pl.m_title, pl.m_title.m_strTitleText, new RenderingDefinitions.PointFloat(screenPoint.X, screenPoint.Y), pl.m_title.nvjet,
						pl.m_title.nvjes, tcwsy.ucyji, tcwsy.ucyji, pl.m_title.m_dAngle, ref pl.m_title.nvjtv);

					pr.AddRange(pl.m_title.m_shadow.ufraw(titleElement));

					pr.Add(titleElement);

					m_rd.mcrom(tcwse.ejaqw, tcwso.fijfy);

					// The background is centered on the projected point. For example, point
					// (200,100) and size 80x20 give a rectangle at (160,90) of size 80x20.
					RectangleRD titleRect = new RectangleRD(screenPoint.X - pl.m_title.nvjtv.Width / 2, screenPoint.Y - pl.m_title.nvjtv.Height / 2, pl.m_title.nvjtv.Width, pl.m_title.nvjtv.Height);
					qbuej(titleRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), pl.m_title.m_fill, false, RectangleRD.Empty, pl.m_title.m_dAngle, pl.m_title.m_border.m_style, (float)pl.m_title.m_border.m_dWidth,
						pl.m_title.m_border.nvjel, pl.m_title.m_border.nvjem, false);
				}
				#endregion Series Title

				m_rd.mcric();
			}
		}

		/// <summary>
		/// Builds the effect through mcrlg from the three adders plus 0 if mcrho reports none, then
		/// writes constants only if mcrho now succeeds. If creation fails, nothing is set. Bitmap
		/// shapes, other 2D shapes and 3D shapes each write their own pair of values under the same
		/// two names. Bitmap shapes also bind their texture, and 3D shapes also write the cfrum
		/// color.
		/// </summary>
		internal void SetPointShaderConstants(PointLineSeries3D pl, int widthAdder, int heightAdder, int depthAdder, RenderingEngineBase.mkenu pointsMaterial)
		{
			if (!m_rd.mcrho())
			{
				m_rd.mcrhq(m_rd.mcrlg(RenderingDefinitions.EffectFlags.BasicEffect, new int[] { widthAdder, heightAdder, depthAdder, 0 }));
			}

			if (m_rd.mcrho())
			{
				bool shape2D = pl.m_pointStyle.m_shapeType == ShapeType.Shape2D;

				m_rd.mcrhp(tcxcn.pwimw(24247));

				m_rd.mcrhy(tcxcn.pwimw(24227), m_view3D.m_camera.nvjoz);
				m_rd.mcrhy(tcxcn.pwimw(24215), m_view3D.m_camera.nvjor);

				//2d,3d

				if (shape2D)
				{
					if (pl.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
					{
						m_rd.mcrhy(tcxcn.pwimw(24195), 16);
						m_rd.mcrhy(tcxcn.pwimw(24319), 7);

						//Custom texture
						m_rd.mcrhr(tcxcn.pwimw(24297), pl.m_pointStyle.m_shape2D.nvjej);

					}
					else
					{
						m_rd.mcrhy(tcxcn.pwimw(24195), 0);
						m_rd.mcrhy(tcxcn.pwimw(24319), 6);
					}
				}
				else
				{
					m_rd.mcrhy(tcxcn.pwimw(24195), 0);
					m_rd.mcrhy(tcxcn.pwimw(24319), 0);

					//3d color
					m_rd.mcrhy(tcxcn.pwimw(24282), tcwux.vvypu(pointsMaterial.cfrum));
				}

				// Each offset is minus half a view dimension; a width of 100 gives -50.
				m_rd.mcrhy(tcxcn.pwimw(24276), (float)(-m_view3D.m_dimensions.m_dWidth / 2.0f));
				m_rd.mcrhy(tcxcn.pwimw(24265), (float)(-m_view3D.m_dimensions.m_dHeight / 2.0f));
				m_rd.mcrhy(tcxcn.pwimw(24258), (float)(-m_view3D.m_dimensions.m_dDepth / 2.0f));

				m_rd.mcrhy(tcxcn.pwimw(24263), oapig ? 1 : 0);

				// Holds the reciprocal of oapci and oapch. For 800 by 600 that is (0.00125, about
				// 0.001667).
				m_rd.mcrhy(tcxcn.pwimw(24370), new Vector2(1.0f / oapci, 1.0f / oapch));

				// Highlighted series send the mixed cfruk color; all others send zero.
				if (pl.IsHighlighted())
				{
					m_rd.mcrhy<RawColor4>(tcxcn.pwimw(24375), tcwux.vvypu(pointsMaterial.cfruk));

				}
				else
				{
					m_rd.mcrhy<RawColor4>(tcxcn.pwimw(24375), new RawColor4(0.0f, 0.0f, 0.0f, 0.0f));
				}


				m_rd.mcrhl();

				qbtzh(m_view3D);
			}
		}

		// Barseries 3D rendering
		private void RenderBarSeries3D(List<BarSeries3D> rcs)
		{
			{
				if (m_view3D == null)
				{
					qbtwo(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, tcxcn.pwimw(24353), null, false, null);

					return;
				}
			}
			List<tcxay> gxFaces = new List<tcxay>();
			foreach (BarSeries3D bs in rcs)
			{
				if (bs.m_bVisible)
				{
					#region Handle undone operations
					if (bs.nvjqu)
					{
						bs?.ysrit(m_view3D);

						bs.fputt();
					}
					#endregion Handle undone operations

					gxFaces.AddRange(bs.nvkgg);
				}

			}
			//sort by furthest from center

			foreach (tcxay gf in gxFaces)
			{
				gf.aijoz(m_view3D.m_camera.nvjor);
			}

			// Faces are drawn farthest first, so nearer faces cover the farther ones.
			Comparison<tcxay> comparison = new Comparison<tcxay>(CompareFacesByDistance);
			gxFaces.Sort(comparison);

			List<tcwup> pr = qbtzd(m_view3D);

			m_rd.mcrog(pr, m_view3D.m_camera.nvjor);

			m_rd.mcrou(tcwsj.rwsgq, m_view3D.m_camera.nvjop);
			m_rd.mcrou(tcwsj.rwsgr, m_view3D.m_camera.nvjos);

			m_rd.mcrom(tcwse.ejarl, true);

			m_view3D.kisok();

			// nvjjd goes to mcroc once and to mcrqf before each face, because label and title
			// drawing pass the full rectangle (0,0,oapci,oapch) to mcrqf.
			RectangleRD _rct = m_view3D.nvjjd;

			m_rd.mcroc(_rct);

			foreach (tcxay g in gxFaces)
			{
				BarSeries3D bs = g.tttsc;

				m_rd.mcrqf(_rct);

				m_rd.mcrou(tcwsj.rwsha, g.tttrw);

				// A face without geometry tttry still gets its label and title drawn.
				if (g.tttry != null)
				{
					m_rd.mcrov(m_view3D.m_camera.nvjoz);

					RenderingEngineBase.mkenu material = bs.m_material.nvjns;

					// Any highlight mode other than Blink uses the simple highlight gradient,
					// mixed in at 50.
					if (g.tttsc.IsHighlighted())
					{
						ColorRD highlightC;
						if (g.tttsc.m_mouseHighlight == Highlight.Blink)
						{
							bs.nvjfa = true;
							oapcf++;
							highlightC = oapbn;
						}
						else
						{
							bs.nvjfa = true;
							highlightC = tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
						}

						material.cfruk = material.cfruk.vhurk(highlightC, 50);
					}
					else
					{
						bs.nvjfa = false;
					}
					m_rd.mcroh(material);

					m_rd.mcrom(tcwse.ejaqw, tcwso.fijfy);

					m_rd.mcrom(tcwse.ejarl, true);

					if (g.tttry != null)
					{
						m_rd.mcrjd(g.tttry);
					}
					m_rd.mcrom(tcwse.ejarl, false);
				}


				// Render label
				if (g.tttru != null)
				{
					m_view3D.kisok();

					Vector2 worldPosPr = m_view3D.kisos(g.tttrz.Maximum, false);

					bs.m_valueLabelStyle.m_strTitleText = g.tttru;

					if (m_view3D.m_bUseFlatShading)
					{
						m_rd.mcrom(tcwse.ejaqy, tcwxo.hqdqz(ShadeMode.Gouraud));
					}

					m_rd.mcrqf(new RectangleRD(0.0f, 0.0f, (float)oapci, (float)oapch));

					m_view3D.kisok();
					m_rd.mcrov(m_view3D.m_camera.nvjoz);
					RenderTextBase(new PointFloat(worldPosPr.X, worldPosPr.Y), bs.m_valueLabelStyle);

					if (m_view3D.m_bUseFlatShading)
					{
						m_rd.mcrom(tcwse.ejaqy, tcwxo.hqdqz(ShadeMode.Flat));
					}
					m_view3D.kisok();
					m_rd.mcrov(m_view3D.m_camera.nvjoz);
				}

				// Renders series title
				if (g.tttrv != null)
				{
					if (g.tttrv.m_bVisible)
					{
                        m_view3D.kisok();

                        Vector2 eu = m_view3D.kisos(g.tttrz.Maximum, false);
						if (m_view3D.m_bUseFlatShading)
						{
							m_rd.mcrom(tcwse.ejaqy, tcwxo.hqdqz(ShadeMode.Gouraud));
						}

						m_rd.mcrqf(new RectangleRD(0.0f, 0.0f, (float)oapci, (float)oapch));

						m_view3D.kisok();
						m_rd.mcrov(m_view3D.m_camera.nvjoz);
						RenderTextBase(new PointFloat(eu.X, eu.Y), g.tttrv);
						if (m_view3D.m_bUseFlatShading)
						{
							m_rd.mcrom(tcwse.ejaqy, tcwxo.hqdqz(ShadeMode.Flat));
						}
						m_view3D.kisok();
						m_rd.mcrov(m_view3D.m_camera.nvjoz);
					}
				}
			}
			// With flat shading the mode ends as Flat after these two steps.
			if (m_view3D.m_bUseFlatShading)
			{
				m_rd.mcrom(tcwse.ejaqy, tcwxo.hqdqz(ShadeMode.Gouraud));
			}

			if (m_view3D.m_bUseFlatShading)
			{
				m_rd.mcrom(tcwse.ejaqy, tcwxo.hqdqz(ShadeMode.Flat));
			}

			m_rd.mcrom(tcwse.ejaqw, tcwso.fijfy);

			// return to default states
			m_rd.mcrou(tcwsj.rwsha, m_mtxIdentity);
			
			m_rd.mcrom(tcwse.ejarl, false);
			m_rd.mcrom(tcwse.ejasl, ColorRD.Black.vhurj());

			m_rd.mcroh(m_view3D.nvjsv);


			m_rd.mcric();
		}

		/// <summary>
		/// Orders faces by tttsb in descending order: distances 5, 2, 9 sort to 9, 5, 2. Equal
		/// values return 0, and so does NaN against any value, since both comparisons are false.
		/// </summary>
		private int CompareFacesByDistance(tcxay first, tcxay second)
		{
			if (first.tttsb < second.tttsb)
			{
				return 1;
			}
			if (second.tttsb < first.tttsb)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// The first pass rebuilds matching models that are dirty or lack nvjqo or nvjqo.phiya, and
		/// counts them. Nothing is set or drawn when the count is zero. The second pass draws each
		/// matching model through mcrio with its own address mode, cull mode and world matrix.
		/// </summary>
		private void RenderMeshModels(MeshModelRenderingOrder renderingOrder)
		{
			#region Get visible models

			List<MeshModel> mms = m_view3D.ursxl();

			int _count = 0;

			foreach (var mm in mms)
			{
				if (mm != null)
				{
					if (mm.m_bVisible && mm.m_meshModelRenderingOrder == renderingOrder)
					{
						#region Handle undone operations
						if (mm.nvjqu || mm.nvjqo == null || mm.nvjqo.phiya == null)
						{
							mm.ysrit(m_view3D);
							mm.obuyi();
						}
						#endregion Handle undone operations

						_count++;
					}
				}
			}
			#endregion

			if (_count > 0)
			{
				List<tcwup> pr = qbtzd(m_view3D);
				m_rd.mcrog(pr, m_view3D.m_camera.nvjor);

				#region set VS CBuffers
				m_rd.mcrou(tcwsj.rwsgq, m_view3D.m_camera.nvjop);
				m_rd.mcrou(tcwsj.rwsgr, m_view3D.m_camera.nvjos);
				#endregion

				m_rd.mcrom(tcwse.ejaqw, tcwso.fijfy);
				// Sampler 0 uses anisotropic min and mag filtering, no mip filtering and border
				// color 0. Its address modes are set per model from nvjqh.
				m_rd.mcrop(0, SamplerState.BorderColor, 0);
				m_rd.mcrop(0, SamplerState.MagFilter, TextureFilter.Anisotropic);
				m_rd.mcrop(0, SamplerState.MinFilter, TextureFilter.Anisotropic);
				m_rd.mcrop(0, SamplerState.MipFilter, TextureFilter.None);

				foreach (MeshModel mo in mms)
				{
					ColorRD crreno = ColorRD.Empty;
					ColorRD fixedCro = ColorRD.Empty;
					ColorRD hightlightColor = ColorRD.Empty;
					ColorRD fillHighlight = ColorRD.Empty;

					if (mo.m_bVisible && mo.m_meshModelRenderingOrder == renderingOrder && mo.nvjqo != null)
					{
						m_rd.mcrop(0, SamplerState.AddressU, (tcwsi)(mo.nvjqh));
						m_rd.mcrop(0, SamplerState.AddressV, (tcwsi)(mo.nvjqh));
						m_rd.mcrop(0, SamplerState.AddressW, (tcwsi)(mo.nvjqh));

						m_rd.mcrom(tcwse.ejare, mo.m_cull);

						m_rd.mcrou(tcwsj.rwsha, mo.nvjqt);


						// The fill and wireframe colors are saved before mcrio and written back
						// after it, so each model keeps its colors from before the draw.
						if (mo.m_bRenderFill && mo.nvjqo != null)
						{
							crreno = mo.nvjqo.phixu.mcypw.cfruk;
						}

						if (mo.m_bRenderWireframe)
						{
							mo.obuym();

							if (mo.nvjqp != null)
							{
								fixedCro = mo.nvjqp.phixu.mcypw.cfruk;
							}
						}
						if (mo.IsHighlighted())
						{
							if (mo.m_mouseHighlight == Highlight.Blink)
							{
								//blink effect
								oapcf++;
								hightlightColor = oapbn;
							}
							else
							{
								hightlightColor = tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
							}

							if (mo.nvjqo != null)
							{
								// The fill highlight mixes at 25. It stays Empty when the model is
								// not highlighted.
								fillHighlight = mo.nvjqo.phixu.mcypw.cfruk.vhurk(hightlightColor, 25);
							}
						}


						if (mo.nvjqo != null)
						{
							m_rd.mcrio(mo.nvjqo, mo.nvjqp, mo.m_bRenderFill, mo.m_bRenderWireframe, (tcwsg)(mo.m_cull), tcwxo.hqdqz(mo.m_shadeMode), fillHighlight);

							if (!crreno.IsEmpty)
							{
								mo.nvjqo.phixu.mcypw.cfruk = crreno;
							}
						}

						if (!fixedCro.IsEmpty)
						{
							if (mo.nvjqp != null)
							{
								mo.nvjqp.phixu.mcypw.cfruk = fixedCro;
							}
						}
					}
				}

				//return to default states
				m_rd.mcrou(tcwsj.rwsha, m_mtxIdentity);
				// Defaults are restored after all models: identity world matrix, Gouraud shading,
				// cull dpajj and the view's material.
				m_rd.mcrom(tcwse.ejaqy, tcwxo.hqdqz(ShadeMode.Gouraud));
				m_rd.mcrom(tcwse.ejare, tcwsg.dpajj);
				m_rd.mcroh(m_view3D.nvjsv);
			}
		}

		/// <summary>
		/// Returns the input unchanged unless the model is the view's nvjjj.njfqu object with a
		/// highlight mode other than None. In that case it returns a new material with cfrui,
		/// cfruj, cfrul and cfrum copied, and cfruk produced by vhurk with c at 50. Modes other
		/// than Blink and Simple use material.cfruk as c.
		/// </summary>
		private RenderingEngineBase.mkenu GetHighlightedMaterial(RenderingEngineBase.mkenu material, MeshModel model)
		{
			if (m_view3D.nvjjj.njfqu == model && model.m_mouseHighlight != Highlight.None)
			{
				ColorRD c = material.cfruk;

				if (model.m_mouseHighlight == Highlight.Blink)
				{
					//blink effect
					oapcf++;
					c = oapbn;
				}
				else if (model.m_mouseHighlight == Highlight.Simple)
				{
					c = tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
				}

				RenderingEngineBase.mkenu qm = new RenderingEngineBase.mkenu();
				qm.cfrui = material.cfrui;
				qm.cfruj = material.cfruj;
				qm.cfruk = qm.cfruk.vhurk(c, 50);
				qm.cfrul = material.cfrul;
				qm.cfrum = material.cfrum;


				return (qm);
			}
			else
			{
				return (material);
			}
		}

		/// <summary>
		/// Measures the text once and caches the size in nvjtv. It builds the text element with its
		/// shadow, adding highlight from qbuen when stb is oapbh.nvjjj.njfqu. The background is
		/// centered on the origin from qbtxw and stored in nvjub with coordinates truncated to int,
		/// so 10.7 becomes 10. The background is drawn before the text through mcriv.
		/// </summary>
		private void RenderTextBase(PointFloat ltPos, SeriesTitle3DBase stb)
		{
			if (stb.nvjtv == RectangleRD.Empty)
			{
				stb.nvjtv = oapfv(stb.m_strTitleText, stb.nvjet);
			}

			List<tcwui> renderOp = new List<tcwui>();

			RenderingDefinitions.PointFloat tlPoint = new RenderingDefinitions.PointFloat(ltPos.X, ltPos.Y);
			tcwui element = new tcwui(stb, stb, stb.m_strTitleText, tlPoint, stb.nvjet, stb.nvjes, tcwsy.ucyji, tcwsy.ucyji, stb.m_dAngle, ref stb.nvjtv);

			if (stb == oapbh.nvjjj.njfqu && stb.m_mouseHighlight != Highlight.None)
			{
				element.fppvs = qbuen(stb);
			}

			renderOp.AddRange(stb.m_shadow.ufraw(element));
			renderOp.Add(element);

			RenderingDefinitions.PointFloat primO = qbtxw(element, oapfv);

			RectangleRD sssme = new RectangleRD(primO.X - stb.nvjtv.Width / 2, primO.Y - stb.nvjtv.Height / 2, stb.nvjtv.Width, stb.nvjtv.Height);

			stb.nvjub.X = (int)(sssme.Location.X);
			stb.nvjub.Y = (int)(sssme.Location.Y);
			stb.nvjub.Width = (int)(sssme.Size.Width);
			stb.nvjub.Height = (int)(sssme.Size.Height);

			// When the device reports 11, mcrga is called before the text and background are
			// drawn.
			if (m_rd.mcrka() == 11)
			{
				m_rd.mcrga();
			}

			m_rd.mcrom(tcwse.ejaqw, tcwso.fijfx);
			qbuej(sssme, new RenderingDefinitions.PointFloat(0.5f, 0.5f), stb.m_fill, false, RectangleRD.Empty, stb.m_dAngle, stb.m_border.m_style, (float)stb.m_border.m_dWidth,
				stb.m_border.nvjel, stb.m_border.nvjem, false);

			m_rd.mcriv(renderOp, false);
			m_rd.mcrom(tcwse.ejaqz, true);

			// The flat-shading setting of the view is passed to mcrns after the text is drawn.
			m_rd.mcrns(m_view3D.m_bUseFlatShading);
		}

		#endregion Series 3D rendering
	}
}
