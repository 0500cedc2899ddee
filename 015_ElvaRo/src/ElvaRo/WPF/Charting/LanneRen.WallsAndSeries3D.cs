/*
 * Renders the 3D parts of the chart: legend box entries for 3D series, minor tick positions for 3D
 * axes, a picking ray from a screen point, the walls in back-to-front order, volume models,
 * surface palettes passed to the shader, and the series themselves with their render states. Every
 * drawing step goes through calls on m_rd and reads its scene data from m_view3D, chiefly its
 * camera's view and projection matrices and its location. The flag rbixb links the volume and
 * transparency code: VolumeModelPreDraw and BeginTransparencyRenderItem only ever OR true into it,
 * and VolumeModelPreDraw also reads it to decide whether to delete models. RenderSeries changes
 * cull, Z-buffer and lighting states per series and puts them back afterwards, so later drawing
 * starts from the same defaults.
 */
namespace ElvaRo.WPF.Charting



{
	#region Using directives

	using System;
	using System.Drawing;
	using System.Windows;
	using System.Windows.Threading;
	using System.Windows.Media;
	using System.Windows.Controls;
	using System.Collections.Generic;
	using System.Windows.Interop;
	using System.Linq;
	using RenderingDefinitions;
	using ElvaRo.RenderingEngine;
	using Axes;

#pragma warning disable  1591, 1573

	#endregion

	public sealed partial 

class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Renders the icon, caption and check box of a 3D series legend box item.
		/// </summary>
		private void LegendBoxItemIcon(Views.LegendBoxBase legendBox, object target, string sText, ColorRD color, global::ElvaRo.RenderingDefinitions.SharedFont font, int iCheckBoxIconX, int iCheckBoxIconY, int iCheckBoxIconSize, int iIconX, int iIconY, int iIconWidth, int iIconHeight, int iX, int iY, bool bCaptionIconEnable, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> vecTextCache)
		{
			//Icon rectangle
			if (legendBox.m_bShowIcons)
			{
				#region Series icon
				// The cached icon draw data is rebuilt below when any scroll bar of the legend box
				// has been changed by the user, not only when one is shown.
				bool bScrollbarVisible = false;
				//Do not take scrollbars in count if they're invisible
				if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_changedByUser != ScrollBarBase.ChangedByUser.none) bScrollbarVisible = true;
				if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.m_changedByUser != ScrollBarBase.ChangedByUser.none)  bScrollbarVisible = true;


				if (target is ElvaRo.WPF.Charting.Series3D.SeriesBase3D)
				{
					ElvaRo.WPF.Charting.Series3D.SeriesBase3D targetSeries = target as ElvaRo.WPF.Charting.Series3D.SeriesBase3D;

					//Bar series
					if (target is ElvaRo.WPF.Charting.Series3D.BarSeries3D)
					{
						// The icon geometry is built at absolute positions taken from iIconX and
						// iIconY, so it is rebuilt when there is none yet or whenever the legend
						// may have moved (dragged or scrolled). Otherwise the cached draw data is
						// drawn again as is.
						if (targetSeries.m_ddLegendIcon == null || legendBox.m_bDraggedByUser || bScrollbarVisible)
						{
							global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref targetSeries.m_ddLegendIcon);
							// The bar shape is centred horizontally in the icon slot, e.g. iIconX
							// 10 and iIconWidth 15 give a centre x of 17.5.
							targetSeries.m_ddLegendIcon = m_rd.Make3DBarShape2DDrawData(new ElvaRo.RenderingDefinitions.PointFloat(iIconX + iIconWidth / 2f, iIconY), new ElvaRo.RenderingDefinitions.SizeFloat(iIconWidth, iIconHeight),
								(global::ElvaRo.RenderingDefinitions.BarShape3D)(target as ElvaRo.WPF.Charting.Series3D.BarSeries3D).m_shape, targetSeries.m_material.m_material.m_diffuseColor);
						}

						//Actual rendering of the icon
						RectangleRD rcIcon = new RectangleRD(iIconX, iIconY - iIconWidth / 2, iIconWidth, iIconHeight);
						// ClipToLegendContent can shrink rcIcon to the visible legend content and
						// returns false when nothing is left. The current clip rectangle is saved,
						// narrowed to the icon while drawing and then restored, so later legend
						// drawing is not clipped to the icon.
						if (ClipToLegendContent(legendBox, ref rcIcon, false))
						{
							RectangleRD rcView = m_rd.GetClipRect();
							m_rd.SetClipRect(rcIcon);
							m_rd.DrawWithDrawData(targetSeries.m_ddLegendIcon);
							m_rd.SetClipRect(rcView);
						}
					}
					else if (target is ElvaRo.WPF.Charting.Series3D.PointLineSeries3D)
					{
						ElvaRo.WPF.Charting.Series3D.PointLineSeries3D targetCast = target as ElvaRo.WPF.Charting.Series3D.PointLineSeries3D;

						#region Point icon
						// A point/line series may show a point icon, a line icon or both; both are
						// drawn into the same icon rectangle, so the line is drawn over the point
						// shape.
						if (targetCast.m_bPointsVisible)
						{
							if (targetCast.m_ddLegendIconPoint == null || legendBox.m_bDraggedByUser || bScrollbarVisible)
							{
								global::ElvaRo.RenderingEngine.DrawData.Dispose(targetCast.m_ddLegendIconPoint);
								targetCast.m_ddLegendIconPoint = m_rd.MakeShapeDrawData(new ElvaRo.RenderingDefinitions.PointFloat(iIconX + iIconWidth / 2, iIconY), iIconWidth, iIconHeight,
									(global::ElvaRo.RenderingDefinitions.PointShape3D)targetCast.m_pointStyle.m_shape, targetCast.m_material.m_material.m_diffuseColor);
							}

							//Actual rendering of the icon
							RectangleRD rcIcon = new RectangleRD(iIconX, iIconY - iIconWidth / 2, iIconWidth, iIconHeight);
							if (ClipToLegendContent(legendBox, ref rcIcon, false))
							{
								RectangleRD rcView = m_rd.GetClipRect();
								m_rd.SetClipRect(rcIcon);
								m_rd.DrawWithDrawData(targetCast.m_ddLegendIconPoint);
								m_rd.SetClipRect(rcView);
							}
						}
						#endregion

						#region Line icon
						if (targetCast.m_bLineVisible)
						{
							if (targetCast.m_ddLegendIconLine == null || legendBox.m_bDraggedByUser || bScrollbarVisible)
							{
								global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref targetCast.m_ddLegendIconLine);
								// The line icon is a single horizontal segment from iIconX to
								// iIconX + iIconWidth at height iIconY, drawn with the series'
								// width, pattern, antialiasing and cached colour.
								targetCast.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(
									iIconWidth, new PointFloat[] { new PointFloat(iIconX, iIconY), new PointFloat(iIconX + iIconWidth, iIconY) }.ToRenderingType(),
									false, (float)targetCast.m_lineStyle.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(targetCast.m_lineStyle.m_enumPattern),
									(ElvaRo.RenderingDefinitions.LineAntialias)targetCast.m_lineStyle.m_enumAntiAliasing, targetCast.m_lineStyle.m_iColorCached, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);

							}

							//Actual rendering of the icon
							RectangleRD rcIcon = new RectangleRD(iIconX, iIconY - iIconWidth / 2, iIconWidth, iIconHeight);
							if (ClipToLegendContent(legendBox, ref rcIcon, false))
							{
								RectangleRD rcView = m_rd.GetClipRect();
								m_rd.SetClipRect(rcIcon);
								m_rd.DrawWithDrawData(targetCast.m_ddLegendIconLine);
								m_rd.SetClipRect(rcView);
							}
						}
						#endregion
					}
				}
				#endregion
			}

			// From here on target is used as a SeriesBase3D whether or not icons are shown.
			ElvaRo.WPF.Charting.Series3D.SeriesBase3D src = target as ElvaRo.WPF.Charting.Series3D.SeriesBase3D;
			// The stored title rectangle is measured with rbjbe only when it is Empty; the else
			// branch further down sets it back to Empty, so a hidden title gets measured again on
			// the next call.
			if (src.m_legendBoxObject.m_rectLegendBoxTitleText == RectangleRD.Empty)
			{
				src.m_legendBoxObject.m_rectLegendBoxTitleText = rbjbe(sText, font);
			}

			src.m_legendBoxObject.m_rectLegendBoxTitleText.X = iX;
			// The rectangle is placed at iX and moved up by half its height, so it is centred
			// vertically on iY.
			src.m_legendBoxObject.m_rectLegendBoxTitleText.Y = iY - src.m_legendBoxObject.m_rectLegendBoxTitleText.Height / 2;

			RectangleRD captionChange = RectangleRD.Empty;

			// Set the caption color change to mouse over if needed.
			if ((src.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle)
				|| src.IsHighlighted())
			{
				// The highlight colour replaces the caption colour when the mouse is over the
				// series and the legend box allows title highlighting, or when the series reports
				// itself as highlighted.
				color = legendBox.m_colorHighlightSeriesTitle;
			}

			RectangleRD rcFontExtent = rbjbe(sText, font);
			RectangleRD rcTextRectangle = new RectangleRD(iX, iY, rcFontExtent.Width, rcFontExtent.Height);

			// rcTextRectangle starts at the full measured text size; after clipping, a narrower
			// width means the legend content cuts the caption off.
			bool bFullTextShown = ClipToLegendContent(legendBox, ref rcTextRectangle, false);
			if (bFullTextShown)
			{
				if (rcTextRectangle.Width < rcFontExtent.Width)
				{
					// TruncateTextToFit shortens sText so the text drawn fits the clipped width.
					TruncateTextToFit(ref sText, font, rbjbe, ref rcTextRectangle, iX);
				}
				// The text is queued in vecTextCache instead of being drawn now; its anchor is
				// (iX, iY + rcFontExtent.Y / 2), with far horizontal and centre vertical
				// alignment.
				vecTextCache.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBox, null, sText, new ElvaRo.RenderingDefinitions.PointFloat(iX, iY + rcFontExtent.Y / 2), font, color,
					global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref captionChange));
				// The stored title rectangle takes the clipped size and is moved up by half the
				// text height, matching the vertically centred text.
				src.m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD((int)rcTextRectangle.X, (int)rcTextRectangle.Y - rcFontExtent.Height / 2, (int)rcTextRectangle.Width, (int)rcTextRectangle.Height);
			}
			else
			{
				src.m_legendBoxObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
			}

			if (bCaptionIconEnable)
			{
				bool bIsVisible = false;
				ElvaRo.WPF.Charting.Series3D.SeriesBase3D target2 = target as ElvaRo.WPF.Charting.Series3D.SeriesBase3D;

				// The check box is a square of iCheckBoxIconSize with its top-left corner at
				// (iCheckBoxIconX, iCheckBoxIconY).
				RectangleRD rectangleRD2 = new RectangleRD(iCheckBoxIconX, iCheckBoxIconY, iCheckBoxIconSize, iCheckBoxIconSize);
				if (ClipToLegendContent(legendBox, ref rectangleRD2, false))
				{
					if (target2 != null)
					{
						// The box shows as checked when the series is visible, and its clipped
						// rectangle is kept on the series' legend object.
						bIsVisible = target2.m_bVisible;
						target2.m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD((int)rectangleRD2.X, (int)rectangleRD2.Y, (int)rectangleRD2.Width, (int)rectangleRD2.Height);
					}

					RectangleRD rdRectangle = m_rd.GetClipRect();
					m_rd.SetClipRect(rectangleRD2);
					// The border width comes from the legend box passed in, but the box and
					// check-mark colours come from m_view3D.m_legendBox3D.
					m_rd.DrawCheckBox(iCheckBoxIconX, iCheckBoxIconY, iCheckBoxIconSize, legendBox.m_iCheckBoxBorderWidth, bIsVisible, m_view3D.m_legendBox3D.m_colorCheckBox, m_view3D.m_legendBox3D.m_colorCheckMark);
					m_rd.SetClipRect(rdRectangle);
				}
				else if (target2 != null)
				{
					bIsVisible = target2.m_bVisible;
					// When the check box is clipped away entirely, the stored check box rectangle
					// is set to Empty.
					target2.m_legendBoxObject.m_rectLegendCheckBox = RectangleRD.Empty;
				}
			}
		}

		/// <summary>
		/// Computes minor tick positions of a 3D axis from its major tick positions
		/// </summary>
		private double[] AddMinorTick2List(double[] dArrayPos, ElvaRo.WPF.Charting.Axes.Axis3DBase a)
		{
			// At least two major positions are needed to derive a step, so null, empty and
			// single-position input all give an empty array.
			if (dArrayPos == null) return new double[0];
			int count = dArrayPos.Length;

			if (count < 2) return new double[0];

			//This is minor ticks without them major ticks
			int iNewMinorCount = (count - 1) * a.m_iMinorDivCount + 2 * a.m_iMinorDivCount;
			double[] dMinorTicks = new double[iNewMinorCount];

			int m_currentIndex = 0;
			double dPos;
			double dStep = 0;
			double dSum;
			int extremeMargin = 0;
			// When major ticks are visible, m = 0 is skipped in the gap and trailing loops, so no
			// minor tick lands on a major position.
			if (a.m_majorTickStyle != null && a.m_majorTickStyle.m_bVisible) extremeMargin = 1;
			for (int i = 0; i < count - 1; i++)
			{
				dSum = dArrayPos[i];
				// Example: majors 0, 10, 20 with 5 divisions give a step of 2 per gap, so with
				// visible majors this loop writes 2, 4, 6, 8, 12, 14, 16, 18.
				dStep = (dArrayPos[i + 1] - dSum) / a.m_iMinorDivCount;

				for (int m = extremeMargin; m < a.m_iMinorDivCount; m++)
				{
					dPos = dSum + m * dStep;
					dMinorTicks[m_currentIndex] = dPos;
					m_currentIndex++;
				}
			}

			// The step used below the first major is the first major divided by the division count
			// on a logarithmic scale. Otherwise it is the first gap divided by that count.
			if (a.m_scaleType == ScaleType.Logarithmic)
			{
				dStep = dArrayPos[0] / a.m_iMinorDivCount;
			}
			else
			{
				dStep = (dArrayPos[1] - dArrayPos[0]) / a.m_iMinorDivCount;
			}

			for (int m = 0; m < a.m_iMinorDivCount; m++)
			{
				// Positions run downward from one step below the first major: with first major 0
				// and step 2 they are -2, -4, -6, -8, -10, and each one is kept only if it is not
				// below m_dMinimum.
				dPos = dArrayPos[0] - dStep - m * dStep;
				if (dPos >= a.m_dMinimum)
				{
					dMinorTicks[m_currentIndex] = dPos;
					m_currentIndex++;
				}
			}

			if (a.m_scaleType == ScaleType.Logarithmic)
			{
				// Above the last major, a logarithmic scale uses the last major times m_dLogBase
				// divided by the division count. A linear scale repeats the last gap's step.
				dStep = (dArrayPos[count - 1] * a.m_dLogBase) / a.m_iMinorDivCount;
			}
			else
			{
				dStep = (dArrayPos[count - 1] - dArrayPos[count - 2]) / a.m_iMinorDivCount;
			}


			// Continuing the example, step 2 above the last major 20 gives 22, 24, 26, 28, each
			// kept only if it does not exceed m_dMaximum.
			for (int m = extremeMargin; m < a.m_iMinorDivCount; m++)
			{
				dPos = dArrayPos[count - 1] + m * dStep;
				if (dPos <= a.m_dMaximum)
				{
					dMinorTicks[m_currentIndex] = dPos;
					m_currentIndex++;
				}
			}

			// The array is cut down to the number of positions actually written, so unused
			// capacity is not returned as zeros.
			if (m_currentIndex < iNewMinorCount * 2) Array.Resize(ref dMinorTicks, m_currentIndex);
			return dMinorTicks;
		}

		internal SharpDX.Ray Project(SharpDX.Vector2 vScreen, SharpDX.Matrix mView, SharpDX.Matrix mProj)
		{
			// vScreen is mapped against this width and height, which are rbixd and rbixc minus the
			// fields rbjex, rbjez and rbjey, rbjfa.
			float width = (rbixd - rbjex - rbjez) / 1.0f;
			float height = (rbixc - rbjey - rbjfa) / 1.0f;

			float scaleX = mProj[0, 0];
			float scaleY = mProj[1, 1];

			// The screen point is turned into normalised device coordinates (x from -1 to 1 left
			// to right, y flipped so up is positive). It is then divided by the projection's x and
			// y scale entries, giving a view-space direction at depth 1. Example: the centre of
			// the area gives (0, 0), a ray straight along the camera's forward axis.
			float vector3X = ((2.0f * vScreen.X / width) - 1.0f) / scaleX;
			float vector3Y = ((-2.0f * vScreen.Y / height) + 1.0f) / scaleY;

			SharpDX.Vector3 vCam = new SharpDX.Vector3();
			SharpDX.Vector3 dir = new SharpDX.Vector3();

			SharpDX.Vector3 v1 = new SharpDX.Vector3(0, 0, 0);
			SharpDX.Vector3 v2 = new SharpDX.Vector3(vector3X, vector3Y, 1.0f);

			// The inverted view matrix takes view space to world space. Transforming the origin as
			// a coordinate gives the camera position, and transforming v2 as a normal ignores
			// translation, giving only the direction.
			SharpDX.Matrix m = SharpDX.Matrix.Invert(mView);
			SharpDX.Vector3.TransformCoordinate(ref v1, ref m, out vCam);
			dir = SharpDX.Vector3.TransformNormal(v2, m);
			dir.Normalize();
			// The direction is normalised so the returned ray has unit length.
			return new SharpDX.Ray(vCam, dir);
		}

		/// <summary>
		/// Sorts walls, so that those which are the most far away are drawn first and near wall last
		/// </summary>
		private List<ElvaRo.WPF.Charting.Views.View3D.WallBase> SortWalls(List<ElvaRo.WPF.Charting.Views.View3D.WallBase> lstWalls, float fov)
		{
			// Each wall's squared distance to the camera is written into its own
			// m_fClosestVertexDistanceSq, which CompareWallDepth reads afterwards; the fov
			// parameter takes no part in the result.
			SharpDX.Vector3 vCam = m_view3D.m_camera.cameraLocation;

			foreach (ElvaRo.WPF.Charting.Views.View3D.WallBase w in lstWalls)
			{
				m_rd.CalculateWallDistance(w.m_ddWall, ref vCam, ref w.m_fClosestVertexDistanceSq);
			}

			List<ElvaRo.WPF.Charting.Views.View3D.WallBase> m_loc1 = new List<ElvaRo.WPF.Charting.Views.View3D.WallBase>();

			foreach (ElvaRo.WPF.Charting.Views.View3D.WallBase w in lstWalls)
			{
				// Walls that hide themselves for the current camera position are left out of the
				// returned list, which is a new list; lstWalls keeps its order.
				if (!w.IsAutoHiddenByViewPoint(vCam))
					m_loc1.Add(w);
			}

			Comparison<ElvaRo.WPF.Charting.Views.View3D.WallBase> comparison = new Comparison<ElvaRo.WPF.Charting.Views.View3D.WallBase>(CompareWallDepth);
			// Sorting is by descending squared distance, so the farthest wall is drawn first;
			// List.Sort is not stable, so walls at equal distance may come out in any order.
			m_loc1.Sort(comparison);
			return m_loc1;
		}

		/// <summary>
		/// Used in the 3D rendering process, for view3D window.
		/// Compares walls depth
		/// </summary>
		private static int CompareWallDepth(ElvaRo.WPF.Charting.Views.View3D.WallBase m_a, ElvaRo.WPF.Charting.Views.View3D.WallBase m_b)
		{
			// Larger distance sorts first: distances 9 and 4 return -1, putting the wall at 9
			// ahead.
			if (m_a.m_fClosestVertexDistanceSq > m_b.m_fClosestVertexDistanceSq) return -1;
			if (m_a.m_fClosestVertexDistanceSq == m_b.m_fClosestVertexDistanceSq) return 0;
			return 1;
		}

		// Camera matrices of the previous volume draw; VolumeModelPreDraw compares against them.
		private SharpDX.Matrix m_oldView = SharpDX.Matrix.Identity;
		private SharpDX.Matrix m_oldProjection = SharpDX.Matrix.Identity;

		private void VolumeModelPreDraw()
		{
			// The first pass prepares every visible volume model; the second pass, run only if at
			// least one has a volume, sets the camera state and draws them.
			List<ElvaRo.WPF.Charting.Views.View3D.VolumeModel> volList = m_view3D.GetAllVolumeModels();
			int volumeCount = 0;
			bool bPreDrawerStateChanged = false;
			foreach (ElvaRo.WPF.Charting.Views.View3D.VolumeModel m in volList)
			{
				if (m.m_bVisible)
				{
					// A model is deleted when it uses the shader approximation mode or when rbixb
					// has already been set. This happens before the check below that redraws
					// models, so such a model is redrawn if that leaves m_volume null.
					if (m.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation || rbixb)
					{
						m.DeleteModel();
					}

					if (m.m_Parent != m_view3D)
						m.SetNewParent(m_view3D);

					// A model is redrawn when its options changed or it has no volume yet, and any
					// such redraw marks the state as changed for every volume drawn below.
					if (m.m_voluneModelOptionsChanged || m.m_volume == null)
					{
						bPreDrawerStateChanged = true;
						m.DrawModel();
					}
					if (m.m_volume != null)
						volumeCount++;
				}
			}

			if (volumeCount > 0)
			{
				// bCameraStateChanged starts true if any model was just redrawn, and also becomes
				// true when the camera matrices differ from those of the last draw.
				bool bCameraStateChanged = bPreDrawerStateChanged;
                m_rd.SetLighting(CreateLightList(m_view3D), m_view3D.m_camera.cameraLocation);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);

				// The stored matrices are updated only on change, so a still camera keeps passing
				// false to DrawVolume unless a model was rebuilt.
				if (m_view3D.m_camera.viewMatrix != m_oldView || m_view3D.m_camera.projMatrix != m_oldProjection)
				{
					m_oldView = m_view3D.m_camera.viewMatrix;
					m_oldProjection = m_view3D.m_camera.projMatrix;
					bCameraStateChanged = true;
				}

				foreach (ElvaRo.WPF.Charting.Views.View3D.VolumeModel m in volList)
				{
					if (m.Visible && m.m_volume != null)
					{
						// The chained assignment sets the volume's OIT flag and the local flag to
						// the same value. ORing it into rbixb means that, once set, it is not
						// cleared here.
						bool bIsApproximationRendering = m.m_volume.m_bUseOITRendering = m.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
						rbixb |= bIsApproximationRendering;

						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m.m_matReal);
						m_rd.DrawVolume(m.m_volume, bCameraStateChanged);
					}
				}
				// The world transform is reset to identity so later drawing is not moved by the
				// last volume's m_matReal.
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
			}
		}
		/// <summary>
		/// Renders the wall content
		/// </summary>
		/// <param name="m_wall">Wall to render</param>
		private void RenderWall(ElvaRo.WPF.Charting.Views.View3D.WallBase m_wall)
		{
			// Invisible walls are skipped before any parent or draw data work.
			if (!m_wall.m_bVisible)
				return;

			if (m_wall.m_Parent == null)
				m_wall.SetNewParent(m_view3D);

			// Draw data is rebuilt only when the wall has marked it dirty; otherwise the cached
			// m_ddWall is drawn.
			if (m_wall.m_bIsDrawDataDirty)
			{
				m_wall.RebuildDrawData();
			}
			// The wall's material is set before drawing, because the drawing call uses whatever
			// material is currently set.
			m_rd.SetMaterial(m_wall.m_material.m_material);
			m_rd.DrawWith3DDrawData(m_wall.m_ddWall);
		}

		/// <summary>
		/// Renders the wall built of 4 smaller walls (most common form)
		/// </summary>
		/// <param name="m_wall">Wall to render</param>
		private void RenderWallComposite(ElvaRo.WPF.Charting.Views.View3D.WallBase m_wall)
		{
			if (!m_wall.m_bVisible)
				return;

			if (m_wall.m_Parent == null)
				m_wall.SetNewParent(m_view3D);

			if (m_wall.m_bIsDrawDataDirty)
			{
				m_wall.RebuildDrawData();
			}

			// Only the grid layers are drawn here, each one only if present: minor grids first,
			// then major grids, so major lines land on top of minor ones.
			if (m_wall.m_ddMinorGridDim1 != null)
				m_rd.DrawWith3DDrawData(m_wall.m_ddMinorGridDim1);
			if (m_wall.m_ddMinorGridDim2 != null)
				m_rd.DrawWith3DDrawData(m_wall.m_ddMinorGridDim2);
			if (m_wall.m_ddMajorGridDim1 != null)
				m_rd.DrawWith3DDrawData(m_wall.m_ddMajorGridDim1);
			if (m_wall.m_ddMajorGridDim2 != null)
				m_rd.DrawWith3DDrawData(m_wall.m_ddMajorGridDim2);
		}


		/// <summary>
		/// Sets shader variables for rendering surface value-related palette
		/// </summary>
		/// <param name="plt"></param>
		private void SetPaletteProperties(ValueRangePalette plt)
		{
			// A null palette sets no shader values and does not commit.
			if (plt == null) return;
			int paletteStepCount = 0;
			// When the step list rblhf has a different count from m_listSteps (a null m_listSteps
			// counts as 0), plt.rblhk() is called before rblhf is read.
			if (plt.rblhf.Count != (plt.m_listSteps == null ? 0 : plt.m_listSteps.Count))
			{
				plt.rblhk();
			}
			// Each step is written as a pair of shader variables named by its index, e.g. a
			// three-step palette fills ColorSteps0 to ColorSteps2 with the upper value and colour
			// of each step.
			for (int ii = plt.rblhf.Count, i = 0; i < ii; i++)
			{
				m_rd.CurrentEffectSetValue("ColorSteps" + i.ToString() + ".m_upToValue", (float)plt.rblhf[i].m_dMaxValue);
				m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("ColorSteps" + i.ToString() + ".m_color", ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(plt.rblhf[i].m_color));
				paletteStepCount++;
			}

			// StepsUsed tells the shader how many ColorSteps entries to read; here it always
			// equals rblhf.Count.
			m_rd.CurrentEffectSetValue("StepsUsed", paletteStepCount);
			// The values are committed so they take effect for the next draw.
			m_rd.CurrentEffectCommitChanges();
		}

		/// <summary>
		/// Sets shader variables for rendering surface value-related palette
		/// </summary>
		/// <param name="surf"></param>
		private void SetPaletteProperties(ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase surf)
		{
			int paletteStepCount = 0;

			bool bDoSetParams = false;
			// Palette values are sent only for wireframe or dot styles coloured by Y or by value;
			// other styles and other surface types set nothing.
			if (surf is ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D)
			{
				WaterfallWireframeType t = (surf as ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D).m_wireframeStyle;
				if (t == WaterfallWireframeType.WireframePalettedByY || t == WaterfallWireframeType.WireframePalettedByValue)
					bDoSetParams = true;
			}
			else if (surf is ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D)
			{
				SurfaceWireframeType3D t = (surf as ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D).m_wireframeType;
				if (t == SurfaceWireframeType3D.DotsPalettedByY ||
					t == SurfaceWireframeType3D.WireframePalettedByY ||
					t == SurfaceWireframeType3D.DotsPalettedByValue ||
					t == SurfaceWireframeType3D.WireframePalettedByValue)
					bDoSetParams = true;
			}
			else if (surf is ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D)
			{
				SurfaceWireframeType3D t = (surf as ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D).m_wireframeType;
				if (t == SurfaceWireframeType3D.DotsPalettedByY ||
					t == SurfaceWireframeType3D.WireframePalettedByY ||
					t == SurfaceWireframeType3D.DotsPalettedByValue ||
					t == SurfaceWireframeType3D.WireframePalettedByValue)
					bDoSetParams = true;
			}
			// The same ColorSteps names are filled from the series' palette without checking
			// whether rblhf matches m_listSteps, and nothing is committed here.
			if (bDoSetParams)
			{
				for (int ii = surf.m_palette.rblhf.Count, i = 0; i < ii; i++)
				{
					m_rd.CurrentEffectSetValue("ColorSteps" + i.ToString() + ".m_upToValue", (float)surf.m_palette.rblhf[i].m_dMaxValue);
					m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("ColorSteps" + i.ToString() + ".m_color", ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(surf.m_palette.rblhf[i].m_color));
					paletteStepCount++;
				}
				// The count goes into StepsUsed2, separate from the StepsUsed set by the other
				// overload.
				m_rd.CurrentEffectSetValue("StepsUsed2", paletteStepCount);
			}
		}

		/// <summary>
		/// Renders series in the 3D space, essentially a real paint procedure occurs in this function.
		/// </summary>
		private void RenderSeries(out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> lvct, int iDynamicBgOffsetX, int iDynamicBgOffsetY, int iDrawBufferHeight)
		{
			// lvct collects the legend text items returned by each point/line and surface series
			// in series order; bar series add none to it.
			List<ElvaRo.WPF.Charting.Series3D.SeriesBase3D> m_seriesList = m_view3D.GetAll3DSeries();
			lvct = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			// The light list is built once and applied again for each series, because the drawing
			// of a previous series may have changed the lighting.
			global::ElvaRo.WPF.BindableCharting.RDLight3DList l = CreateLightList(m_view3D);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);

			foreach (ElvaRo.WPF.Charting.Series3D.SeriesBase3D a in m_seriesList)
			{
				a.SetNewParent(m_view3D);
				m_rd.SetLighting(l, m_view3D.m_camera.cameraLocation);
				// Alpha blending is switched on again before each series, whatever the previous
				// series left.
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true); //just to make sure that zbuffer is in the default state

				//POINT LINE SERIES
				if (a is ElvaRo.WPF.Charting.Series3D.PointLineSeries3D)
				{
					// When rbjdq is set, culling is off while point/line series are drawn and set
					// to counterclockwise afterwards.
					if (rbjdq)
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);

					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
					SetUseDirectLightOnly(false);

					List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> thisSeriesLegendBoxItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
					DrawPointLineSeries3D(a as ElvaRo.WPF.Charting.Series3D.PointLineSeries3D, out thisSeriesLegendBoxItems, iDynamicBgOffsetX, iDynamicBgOffsetY, iDrawBufferHeight);
					lvct.AddRange(thisSeriesLegendBoxItems);
					if (rbjdq)
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
				}

				//SURFACE SERIES
				else if (a is ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)
				{
					//If shader isn't loaded lets try load it
					if (!m_rd.CurrentEffectLoaded())
					{
                        // The effect is loaded lazily by the first surface series that finds none
                        // loaded, and it is given the dynamic background offsets and draw buffer
                        // height; later surface series reuse it.
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { iDynamicBgOffsetX, iDynamicBgOffsetY, iDrawBufferHeight, 0 }));
						if (m_rd.CurrentEffectLoaded())
						{
							// After a successful load, the technique and the start values are set
							// once: the camera's rbmls and location, a zero, minus half of the
							// view's width, height and depth, and rbjdq as 1 or 0. Then they are
							// committed and the shader lights are set up.
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(53052));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(53024), m_view3D.m_camera.rbmls);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(52956), m_view3D.m_camera.cameraLocation);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(52928), 0);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(52980), (float)(-m_view3D.m_dimensions.m_dWidth / 2));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(52977), (float)(-m_view3D.m_dimensions.m_dHeight / 2));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(52986), (float)(-m_view3D.m_dimensions.m_dDepth / 2));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(52866), rbjdq ? 1 : 0);
							m_rd.CurrentEffectCommitChanges();
							SetupShaderLights(m_view3D);
						}
					}

					List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> thisSeriesLegendBoxItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
					// If the effect still is not loaded, an information message is raised and
					// lighting, view and projection are set on m_rd directly; this repeats for
					// each surface series on each call while loading keeps failing.
					if (!m_rd.CurrentEffectLoaded())
					{
						OnChartMessage(MessageSeverity.Information, MessageType.ShaderModel3NotSupported, this,
							"Shader support required is not available to render series effect", string.Empty, false, null);
						m_rd.SetLighting(l, m_view3D.m_camera.cameraLocation);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
					}
					ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase surf = a as ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase;
					// A surface series can turn off the Z test for its own drawing; it is turned
					// back on after the series.
					if (surf.m_bDisableZTest)
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
					else
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);

					SetUseDirectLightOnly(surf.m_bSuppressLighting);

					DrawSurfaceSeries3D(surf, out thisSeriesLegendBoxItems);

					//disable rendertarget
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);

					lvct.AddRange(thisSeriesLegendBoxItems);

				}

				//Restore the defaults
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
				// Z-buffer use and full lighting are restored after every series, so the next
				// series starts from the same state.
				SetUseDirectLightOnly(false);
			}

			//BAR SERIES
			List<ElvaRo.WPF.Charting.Series3D.BarSeries3D> barlist = m_view3D.GetAllBarSeries();
			// Bar series are drawn after all other series, in one pass over all of them.
			if (barlist.Count > 0)
			{
				if (rbjdq) m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
				// The layout is calculated over the whole bar list before any bar is drawn.
				CalculateBarLayout(barlist);
				DrawBarSeries3D(barlist);

				if (rbjdq) m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
			}

		}

		/// <summary>
		/// Resets the render target and the render states for 3D rendering.
		/// </summary>
		private void ResetRenderStates()
		{
			// The full area 0, 0, rbixd, rbixc is prepared without the OIT approximation.
			m_rd.PrepareRenderWithBlendOIT(new RectangleRD(0, 0, rbixd, rbixc), false);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SeparateAlphaBlendEnable, false);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, ElvaRo.RenderingDefinitions.BlendOperation.Add);
			// Colour blends as source × source alpha + destination × (1 − source alpha), and alpha
			// as source × 1 + destination × (1 − source alpha). Example: a source alpha of 0.25
			// over an opaque target gives 25% source colour, 75% target colour and a resulting
			// alpha of 1.
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, global::ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, global::ElvaRo.RenderingDefinitions.BlendOption.One);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, global::ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, global::ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
		}
	    /// <summary>
	    /// Sets the render target for a transparency render item
	    /// </summary>
	    /// <param name="rTr"></param>
	    private void BeginTransparencyRenderItem(ElvaRo.WPF.Charting.Views.View3D.TransparencyRenderItem rTr)
	    {
		    RectangleRD rect = new RectangleRD(0, 0, rbixd, rbixc);
		    // The item's transparency mode decides whether the target is prepared for the shader
		    // approximation.
		    bool m_bApproximation = rTr.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
		    m_rd.PrepareRenderWithBlendOIT(rect, m_bApproximation);
		    // rbixb only gains true here, so after an approximation item VolumeModelPreDraw
		    // deletes each visible volume model in its first loop.
		    rbixb |= m_bApproximation;
	    }
    }
}
