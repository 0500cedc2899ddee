/*
 * Renders the 3D view's content for the chart control through the rendering device m_rd: legend
 * box entries for 3D series, minor tick values for 3D axes, walls and their grids, volume models,
 * and the 3D series themselves. Wall ordering works in two steps: each wall's squared
 * closest-vertex distance is stored on the wall, then a comparer sorts by that stored value.
 * Cached draw data on series, walls and volumes is rebuilt lazily when it is flagged dirty or
 * missing, and then drawn. Several steps change renderer state such as the clip rectangle, cull
 * mode or Z buffer for one item and restore it right after. DrawSeries3D draws point-line and
 * surface series one by one, then all bar series together, and collects title texts for a later
 * batch text pass.
 */
using SharpDX;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using MouseHighlight = ElvaRo.WPF.BindableCharting.Highlight; // another name of the item highlight enum

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Draws one legend entry for a 3D series: an icon matching the series type, the title text
		/// queued into listBatchTexts for a later batch draw, and an optional checkbox. Each part
		/// is first tested against the legend box client area. The resulting text and checkbox
		/// rectangles are stored on the series' mouse object so later mouse handling can hit-test
		/// them, and they are set to Empty when the part lies outside.
		/// </summary>
		private void DrawLegendBox3DSeriesItem(ElvaRo.WPF.BindableCharting.Views.LegendBoxBase legendBoxBase, object sb, string text, ElvaRo.RenderingDefinitions.ColorRD color, ElvaRo.RenderingDefinitions.SharedFont font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconY, int iconWidth, int iconHeight, int textX, int textY, bool drawCheckBox, ref System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchTexts)
		{
			if (legendBoxBase.m_bShowIcons)
			{
				// Icon draw data is cached on the series. A scroll bar in any state other than
				// Idle, like a user drag of the legend box, moves the icons and forces the cache
				// to be rebuilt.
				bool isScrollbarsVisible = false;
				if (legendBoxBase.m_horizontalScrollBar != null && legendBoxBase.m_horizontalScrollBar.m_eState != ElvaRo.WPF.BindableCharting.ScrollBarBase.ScrollBarState.Idle) isScrollbarsVisible = true;
				if (legendBoxBase.m_verticalScrollBar != null && legendBoxBase.m_verticalScrollBar.m_eState != ElvaRo.WPF.BindableCharting.ScrollBarBase.ScrollBarState.Idle) isScrollbarsVisible = true;

				if (sb is ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D)
				{
					ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D sb3d = (sb as ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D);
					if (sb is ElvaRo.WPF.BindableCharting.Series3D.BarSeries3D)
					{
						//Small optimization : creates the LegendIcon Draw data only when the legend ui is changed.
						if ((sb3d.m_ddLegendIcon == null) || (legendBoxBase.m_bDraggedByUser) || isScrollbarsVisible)
						{
							// Old cached geometry is released before new draw data replaces it.
							ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref sb3d.m_ddLegendIcon);
							// The bar shape is centred horizontally in the icon area: with iconX
							// 10 and iconWidth 20, the centre X is 20.
							sb3d.m_ddLegendIcon = m_rd.Make3DBarShape2DDrawData(new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth / 2.0f, iconY), new ElvaRo.RenderingDefinitions.SizeFloat(iconWidth, iconHeight), (ElvaRo.RenderingDefinitions.BarShape3D)(sb as ElvaRo.WPF.BindableCharting.Series3D.BarSeries3D).m_shape, sb3d.m_material.m_material.m_diffuseColor);
						}
						ElvaRo.RenderingDefinitions.RectangleRD legendIconRectangle = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);
						if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref legendIconRectangle, false))
						{
							// The clip rectangle is saved and restored around the draw so later
							// legend drawing is not limited to the icon area.
							var oldClip = m_rd.GetClipRect();
							m_rd.SetClipRect(legendIconRectangle);
							m_rd.DrawWithDrawData(sb3d.m_ddLegendIcon);
							m_rd.SetClipRect(oldClip);
						}
					}
					else if (sb is ElvaRo.WPF.BindableCharting.Series3D.PointLineSeries3D)
					{
						ElvaRo.WPF.BindableCharting.Series3D.PointLineSeries3D pointLine = sb as ElvaRo.WPF.BindableCharting.Series3D.PointLineSeries3D;
						// Point-line series may show points, a line, or both. Each part has its
						// own cached icon draw data, clip and client area test, so with both
						// visible the point shape is drawn first and the line over it.
						if (pointLine.m_bPointsVisible == true)
						{
							//Small optimization : creates the LegendIcon Draw data only when the legend ui is changed.
							if ((pointLine.m_ddLegendIconPoint == null) || (legendBoxBase.m_bDraggedByUser) || isScrollbarsVisible)
							{
								ElvaRo.RenderingEngine.DrawData.Dispose(pointLine.m_ddLegendIconPoint);
								pointLine.m_ddLegendIconPoint = m_rd.MakeShapeDrawData(new ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth / 2, iconY), iconWidth, iconHeight, (ElvaRo.RenderingDefinitions.PointShape3D)pointLine.m_pointStyle.m_shape, pointLine.m_material.m_material.m_diffuseColor);
							}
							ElvaRo.RenderingDefinitions.RectangleRD legendIconRectanglePoints = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);
							if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref legendIconRectanglePoints, false))
							{
								var oldClip = m_rd.GetClipRect();
								m_rd.SetClipRect(legendIconRectanglePoints);
								m_rd.DrawWithDrawData(pointLine.m_ddLegendIconPoint);
								m_rd.SetClipRect(oldClip);
							}
						}
						if (pointLine.m_bLineVisible == true)
						{
							//Small optimization : creates the LegendIcon Draw data only when the legend ui is changed.
							if ((pointLine.m_ddLegendIconLine == null) || (legendBoxBase.m_bDraggedByUser) || isScrollbarsVisible)
							{
								ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref pointLine.m_ddLegendIconLine);
								// The line icon is a horizontal segment across the full icon width
								// at iconY, using the series' own line width, pattern,
								// antialiasing and color.
								pointLine.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(iconWidth, new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconWidth, iconY) }.ToRenderingType(), false, (float)pointLine.m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)pointLine.m_lineStyle.m_enumPattern, (ElvaRo.RenderingDefinitions.LineAntialias)pointLine.m_lineStyle.m_enumAntiAliasing, pointLine.m_lineStyle.m_colorInt, LineJointMitering.Mitered, true, false);
							}
							ElvaRo.RenderingDefinitions.RectangleRD legendIconRectangleLine = new ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconWidth / 2, iconWidth, iconHeight);
							if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref legendIconRectangleLine, false))
							{
								var oldClip = m_rd.GetClipRect();
								m_rd.SetClipRect(legendIconRectangleLine);
								m_rd.DrawWithDrawData(pointLine.m_ddLegendIconLine);
								m_rd.SetClipRect(oldClip);
							}
						}
					}
				}
			}

			// From here on, sb is used as a SeriesBase3D without a null check, so the method
			// expects only 3D series.
			ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D sb3dText = sb as ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D;

			// Store text draw rectangle coordinates for mouse ui.
			if (sb3dText.m_lbMouseObject.m_rectLegendBoxTitleText == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
			{
				sb3dText.m_lbMouseObject.m_rectLegendBoxTitleText = m_measureString.Invoke(text, font);
			}

			sb3dText.m_lbMouseObject.m_rectLegendBoxTitleText.X = textX;
			sb3dText.m_lbMouseObject.m_rectLegendBoxTitleText.Y = textY;

			// Draw title text.
			ElvaRo.RenderingDefinitions.RectangleRD clipRect = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			// The highlight color replaces the given color when the mouse is over the title and
			// the legend allows title-hover highlighting, or when the series itself reports
			// highlighting.
			if ((sb3dText.m_interactionState == ElvaRo.WPF.BindableCharting.UserInteractiveObject.InteractionState.IdleOver && legendBoxBase.m_bHighlightSeriesWhenMouseOverTitle) || sb3dText.IsHighlighted())
			{
				color = legendBoxBase.m_colorHighlightSeriesTitle;
			}

			ElvaRo.RenderingDefinitions.RectangleRD measuredString = m_measureString.Invoke(text, font);
			ElvaRo.RenderingDefinitions.RectangleRD legendRectangle = new ElvaRo.RenderingDefinitions.RectangleRD(textX, textY, measuredString.Width, measuredString.Height);
			// The check takes the rectangle by ref. When the rectangle it leaves is narrower than
			// the measured text, the text is fitted into that narrower width before being queued.
			if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref legendRectangle, false) == true)
			{
				if (legendRectangle.Width < measuredString.Width)
				{
					FitTextInRectangle(ref text, font, m_measureString, ref legendRectangle, textX);
				}

				listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxBase, null, text, new ElvaRo.RenderingDefinitions.PointFloat(textX, textY), font, color, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0, ref clipRect));
				// The rectangle stored for mouse use is the one left after the client area check,
				// converted to whole pixels.
				sb3dText.m_lbMouseObject.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD((int)legendRectangle.X, (int)legendRectangle.Y, (int)legendRectangle.Width, (int)legendRectangle.Height);
			}
			else
			{
				// An empty rectangle keeps mouse handling from matching title text that is not
				// drawn.
				sb3dText.m_lbMouseObject.m_rectLegendBoxTitleText = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			}

			// Draw legend box item checkbox, if visible.
			if (drawCheckBox == true)
			{
				// The checkbox shows the series' m_bVisible as its checked state; it stays
				// unchecked if sb is not a 3D series.
				bool bVisible = false;
				ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D ssb3d = sb as ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D;
				ElvaRo.RenderingDefinitions.RectangleRD checkBoxRectangle = new ElvaRo.RenderingDefinitions.RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
				if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref checkBoxRectangle, false) == true)
				{
					if (ssb3d != null)
					{
						bVisible = ssb3d.m_bVisible;

						// Store checkbox rectangle coordinates for mouse ui.
						ssb3d.m_lbMouseObject.m_rectLegendCheckBox = new ElvaRo.RenderingDefinitions.RectangleRD((int)checkBoxRectangle.X, (int)checkBoxRectangle.Y, (int)checkBoxRectangle.Width, (int)checkBoxRectangle.Height);
					}
					var oldClip = m_rd.GetClipRect();
					m_rd.SetClipRect(checkBoxRectangle);
					// Checkbox colors come from the 3D view's own legend box, not from
					// legendBoxBase.
					m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, legendBoxBase.m_iLegendBoxCheckBoxBorderWidth, bVisible, m_view3D.m_legendBox3D.m_colorCheckBox, m_view3D.m_legendBox3D.m_colorCheckMark);
					m_rd.SetClipRect(oldClip);
				}
				else
				{
					if (ssb3d != null)
					{
						bVisible = ssb3d.m_bVisible;

						// Set empty client area rectangle coordinates for mouse ui.
						ssb3d.m_lbMouseObject.m_rectLegendCheckBox = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Builds minor tick values from sorted major tick values. It places minor ticks between
		/// each pair of majors, plus up to one division's worth of ticks below the first major and
		/// above the last, limited to the axis minimum and maximum. A null input, or fewer than two
		/// majors, gives an empty array.
		/// </summary>
		private double[] MakeMinorTicksFromMajorTicks(double[] majorTickValues, ElvaRo.WPF.BindableCharting.Axes.Axis3DBase axis)
		{
			if (majorTickValues == null)
			{
				return new double[] { };
			}

			int majorTickCount = majorTickValues.Length;
			if (majorTickCount < 2)
			{
				return new double[] { };
			}

			// Capacity covers every interval between majors plus one extra division below and one
			// above. For 3 majors and 5 divisions that is (3 - 1) * 5 + 2 * 5 = 20 slots.
			int minorTickCount = (majorTickCount - 1) * axis.m_iMinorDivCount + 2 * axis.m_iMinorDivCount;
			double[] minorTickValues = new double[minorTickCount];

			int index = 0;
			double tickValue;
			double increment = 0;
			double lastTickValue;

			// When major ticks are visible, the inner loops start at 1, which skips the minor tick
			// at each major position so minor ticks do not coincide with drawn major ticks.
			int addValue = 0;
			if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible == true)
			{
				addValue = 1;
			}

			// Example, linear axis, majors 0, 10, 20, five divisions, majors visible: the
			// increment is 2, giving 2, 4, 6, 8 and 12, 14, 16, 18.
			for (int i = 0; i < majorTickCount - 1; i++)
			{
				lastTickValue = majorTickValues[i];
				increment = (majorTickValues[i + 1] - lastTickValue) / axis.m_iMinorDivCount;
				for (int j = addValue; j < axis.m_iMinorDivCount; j++)
				{
					tickValue = lastTickValue + j * increment;
					minorTickValues[index] = tickValue;
					index++;
				}
			}

			// On a logarithmic axis, the step below the first major is that major divided by the
			// division count. On a linear axis, it is the first major interval divided by the
			// division count.
			if (axis.m_scaleType == ScaleType.Logarithmic)
			{
				increment = majorTickValues[0] / axis.m_iMinorDivCount;
			}
			else
			{
				increment = (majorTickValues[1] - majorTickValues[0]) / axis.m_iMinorDivCount;
			}

			// Ticks run downwards from one step below the first major, so none lands on it. With
			// first major 0, step 2 and minimum -5, only -2 and -4 are kept.
			for (int i = 0; i < axis.m_iMinorDivCount; i++)
			{
				tickValue = majorTickValues[0] - increment - i * increment;
				if (tickValue >= axis.m_dMinimum)
				{
					minorTickValues[index] = tickValue;
					index++;
				}
			}

			// Above the last major, the logarithmic step is that major times the log base divided
			// by the division count; the linear step reuses the last major interval.
			if (axis.m_scaleType == ScaleType.Logarithmic)
			{
				increment = majorTickValues[majorTickCount - 1] * axis.m_dLogBase / axis.m_iMinorDivCount;
			}
			else
			{
				increment = (majorTickValues[majorTickCount - 1] - majorTickValues[majorTickCount - 2]) / axis.m_iMinorDivCount;
			}

			// Continuing the linear example with maximum 25: 22 and 24 are kept, while 26 and 28
			// exceed the maximum.
			for (int i = addValue; i < axis.m_iMinorDivCount; i++)
			{
				tickValue = majorTickValues[majorTickCount - 1] + i * increment;
				if (tickValue <= axis.m_dMaximum)
				{
					minorTickValues[index] = tickValue;
					index++;
				}
			}

			// The array is shrunk to the number of values actually filled, so skipped ticks leave
			// no trailing zero entries.
			if (index < minorTickCount * 2)
			{
				Array.Resize(ref minorTickValues, index);
			}
			return minorTickValues;
		}

		/// <summary>
		/// Converts a 2D vector in viewport coordinates to a 3D ray in world space (extending as far as the back clip plane).
		/// </summary>
		internal Ray ConvertScreenCoordToRay(SharpDX.Vector2 screenCoord, SharpDX.Matrix viewMatrix, SharpDX.Matrix projMatrix)
		{
			// Width and height are the plot area inside the margins, and screenCoord is mapped as
			// an offset within that area.
			float width = (m_iClientSizeW - m_iMarginLeft - m_iMarginRight);
			float height = (m_iClientSizeH - m_iMarginTop - m_iMarginBottom);
			float aspectRatioX = projMatrix[0, 0];
			float aspectRatioY = projMatrix[1, 1];
			// The coordinate is mapped to -1..1 and divided by the projection scale factors,
			// giving a view-space direction at depth 1. Y is flipped because screen Y grows
			// downwards. Example: width 800 and X 400 give (800 / 800 - 1) / a = 0, the centre of
			// the view.
			float pointX = ((2.0f * screenCoord.X) / (width) - 1.0f) / aspectRatioX;
			float pointY = (-(2.0f * screenCoord.Y) / (height) + 1.0f) / aspectRatioY;

			SharpDX.Vector3 rayOriginAtWorldSpace;
			rayOriginAtWorldSpace = new SharpDX.Vector3();
			SharpDX.Vector3 rayDirectionAtWorldSpace;
			rayDirectionAtWorldSpace = new SharpDX.Vector3();

			SharpDX.Vector3 point = new SharpDX.Vector3(0, 0, 0);
			SharpDX.Vector3 direction = new SharpDX.Vector3(pointX, pointY, 1);
			// The inverted view matrix moves the view-space origin, the eye, to the camera
			// position in world space. It also turns the direction without translating it, and the
			// direction is then normalized to unit length.
			SharpDX.Matrix inverted = SharpDX.Matrix.Invert(viewMatrix);
			SharpDX.Vector3.TransformCoordinate(ref point, ref inverted, out rayOriginAtWorldSpace);
			rayDirectionAtWorldSpace = SharpDX.Vector3.TransformNormal(direction, inverted);
			rayDirectionAtWorldSpace.Normalize();

			return new SharpDX.Ray(rayOriginAtWorldSpace, rayDirectionAtWorldSpace);
		}

		/// <summary>
		/// Stores each visible wall's squared closest-vertex distance to the camera on the wall
		/// itself, then drops walls that the camera location auto-hides. The remaining walls are
		/// returned in a new list sorted farthest first; the input list keeps its order.
		/// </summary>
		private System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Views.View3D.WallBase> SortVisibleWalls(System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Views.View3D.WallBase> listVisibleWalls, float chartContentsBoxDistSq)
		{
			// Get camera location, as a vector (towards scene)
			SharpDX.Vector3 cameraLocation = m_view3D.m_camera.m_vLocation;

			foreach (var wall in listVisibleWalls)
			{
				// Calculate closest vertex distance
				m_rd.CalculateWallDistance(wall.m_ddWall, ref cameraLocation, ref wall.m_fClosestVertexDistanceSq);
			}

			// Sort wall 2D draw datas by distance
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Views.View3D.WallBase> listSortedWalls = new System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Views.View3D.WallBase>();
			foreach (ElvaRo.WPF.BindableCharting.Views.View3D.WallBase wallSortElement in listVisibleWalls)
			{
				// Filter walls hiding behind the chart contents box
				if (wallSortElement.IsAutoHiddenByViewPoint(cameraLocation) == false)
				{
					listSortedWalls.Add(wallSortElement);
				}
			}

			System.Comparison<ElvaRo.WPF.BindableCharting.Views.View3D.WallBase> comparer = new System.Comparison<ElvaRo.WPF.BindableCharting.Views.View3D.WallBase>(CompareWallClosestVertexDistance);
			listSortedWalls.Sort(comparer);

			return listSortedWalls;
		}

		/// <summary>
		/// Orders walls by descending stored distance: a larger distance returns -1 and sorts
		/// earlier, so a wall at 9 comes before one at 4.
		/// </summary>
		private static int CompareWallClosestVertexDistance(ElvaRo.WPF.BindableCharting.Views.View3D.WallBase wall1, ElvaRo.WPF.BindableCharting.Views.View3D.WallBase wall2)
		{
			if (wall1.m_fClosestVertexDistanceSq > wall2.m_fClosestVertexDistanceSq)
			{
				return (-1);
			}
			else if (wall1.m_fClosestVertexDistanceSq == wall2.m_fClosestVertexDistanceSq)
			{
				return 0;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// Rebuilds dirty or missing volume draw data. Then, if at least one volume has geometry,
		/// it sets lighting and camera transforms once and draws every volume with its own world
		/// matrix.
		/// </summary>
		private void DrawVolumeModels()
		{
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Views.View3D.VolumeModel> volumeModels = m_view3D.GetAllVolumeModels();
			int visibleItemCount = 0;
			bool lightingPropertiesDirty = false;
			foreach (ElvaRo.WPF.BindableCharting.Views.View3D.VolumeModel volumeModel in volumeModels)
			{
				if (volumeModel.m_bVisible)
				{
					// A volume under the mouse with highlighting enabled is darkened by 0.1 per
					// color channel. The darker value is in place while RebuildDrawVolume runs,
					// and when a rebuild happens, the saved darkness is put back after it.
					bool bSetTransparentDarkness = m_view3D.m_mousedObject.Item == volumeModel && volumeModel.m_mouseHighlight != MouseHighlight.None;
					PointRGB currentDarkness = volumeModel.Darkness;
					if (bSetTransparentDarkness)
					{
						volumeModel.Darkness = new PointRGB(currentDarkness.R - 0.1f, currentDarkness.G - 0.1f, currentDarkness.B - 0.1f);
					}
					// A rebuild makes the lighting count as dirty for the draw pass below.
					if (volumeModel.m_bIsDrawDataDirty || volumeModel.m_volume == null)
					{
						lightingPropertiesDirty = true;
						if (volumeModel != null)
						{
							volumeModel.SetSubNodeOwners(m_view3D);
						}
						volumeModel.RebuildDrawVolume();
						if (bSetTransparentDarkness)
						{
							if (volumeModel.Darkness != null)
								volumeModel.Darkness.Dispose();
							volumeModel.Darkness = currentDarkness;
						}
					}
					// Only volumes that end up with geometry are counted. If none are counted,
					// nothing is drawn and no render state is touched.
					if (volumeModel.m_volume != null)
					{
						visibleItemCount++;
					}
				}
			}
			if (visibleItemCount > 0)
			{
				bool lightingDirty = lightingPropertiesDirty;
				m_rd.SetLighting(CreateRELightsList(m_view3D), m_view3D.m_camera.m_vLocation);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.m_viewMtx);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.m_projectionMtx);
				// The previous view and projection matrices are kept across calls, so a camera
				// change since the last draw also marks lighting dirty.
				if (m_view3D.m_camera.m_viewMtx != m_oldView || m_view3D.m_camera.m_projectionMtx != m_oldProjection)
				{
					m_oldView = m_view3D.m_camera.m_viewMtx;
					m_oldProjection = m_view3D.m_camera.m_projectionMtx;
					lightingDirty = true;
				}

				foreach (ElvaRo.WPF.BindableCharting.Views.View3D.VolumeModel volumeModel in volumeModels)
				{
					if (volumeModel.m_volume == null)
					{
						continue;
					}
					// ShaderApproximation transparency selects OIT rendering for this volume.
					// m_bUsedOITBlending is only ORed here and never cleared by this method.
					bool useOIT = volumeModel.m_volume.m_bUseOITRendering = volumeModel.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
					m_bUsedOITBlending |= useOIT;
					m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, volumeModel.m_worldTransformMatrice);
					m_rd.DrawVolume(volumeModel.m_volume, lightingDirty);
				}
				// The world transform is reset to identity so later drawing is not placed with the
				// last volume's matrix.
				m_rd.SetTransform(RenderingDefinitions.TransformState.World, m_mtxIdentity);
			}
		}

		/// <summary>
		/// Draws a visible wall's surface with its material. The 3D view is assigned as owner on
		/// first use, and draw data is rebuilt when flagged dirty.
		/// </summary>
		private void DrawWall(ElvaRo.WPF.BindableCharting.Views.View3D.WallBase wall)
		{
			if (wall.m_bVisible)
			{
				if (wall.m_owner == null)
				{
					wall.SetSubNodeOwners(m_view3D);
				}
				if (wall.m_bIsDrawDataDirty)
				{
					wall.RebuildDrawData();
				}
				m_rd.SetMaterial(wall.m_material.m_material);
				m_rd.DrawWith3DDrawData(wall.m_ddWall);
			}
		}

		/// <summary>
		/// Uses the same preparation as DrawWall, then draws whichever of the four grid draw datas
		/// exist, minor grids before major grids so major lines are drawn last.
		/// </summary>
		private void DrawWallGrids(ElvaRo.WPF.BindableCharting.Views.View3D.WallBase wall)
		{
			if (wall.m_bVisible)
			{
				if (wall.m_owner == null)
				{
					wall.SetSubNodeOwners(m_view3D);
				}
				if (wall.m_bIsDrawDataDirty)
				{
					wall.RebuildDrawData();
				}

				if (wall.m_ddMinorGridDim1 != null)
				{
					m_rd.DrawWith3DDrawData(wall.m_ddMinorGridDim1);
				}
				if (wall.m_ddMinorGridDim2 != null)
				{
					m_rd.DrawWith3DDrawData(wall.m_ddMinorGridDim2);
				}
				if (wall.m_ddMajorGridDim1 != null)
				{
					m_rd.DrawWith3DDrawData(wall.m_ddMajorGridDim1);
				}
				if (wall.m_ddMajorGridDim2 != null)
				{
					m_rd.DrawWith3DDrawData(wall.m_ddMajorGridDim2);
				}
			}
		}

		/// <summary>
		/// Uploads a value range palette to the current shader effect as parallel arrays of step
		/// end values and colors, plus a count, then commits. Example: steps ending at 10 red and
		/// 20 blue give entry 0 = 10 red, entry 1 = 20 blue, and a count of 2.
		/// </summary>
		private void SetSurfacePaletteToShaderByFill(ValueRangePalette palette)
		{
			if (palette == null)
			{
				return;
			}

			int maxContourPaletteStepCount = 0;
			// The sorted scaled step list is rebuilt when its count differs from the source step
			// list, with a null source counting as zero.
			if (palette.m_listSortedScaledPaletteSteps.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
			{
				palette.UpdateSortedScaledPalette();
			}
			int validItemCount = palette.m_listSortedScaledPaletteSteps.Count;
			for (int i = 0; i < validItemCount; i++)
			{
				m_rd.CurrentEffectSetValue("ContourPaletteEntryEndValue[" + i.ToString() + "]", (float)palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
				m_rd.CurrentEffectSetValue("ContourPaletteEntryColor[" + i.ToString() + "]", palette.m_listSortedScaledPaletteSteps[i].m_color.ToRawColor4());
				maxContourPaletteStepCount++;
			}

			m_rd.CurrentEffectSetValue("ContourPaletteEntryCount", maxContourPaletteStepCount);
			m_rd.CurrentEffectCommitChanges();
		}

		/// <summary>
		/// Uploads the surface palette to the shader only for wireframe or dot styles paletted by Y
		/// or by value; other styles leave the shader's palette entries unchanged.
		/// WaterfallSeries3D is tested first, then SurfaceGridSeries3D and SurfaceMeshSeries3D,
		/// each reading its own wireframe setting.
		/// </summary>
		private void SetSurfacePaletteToShaderByWireFrame(ElvaRo.WPF.BindableCharting.Series3D.SurfaceSeries3DBase surfaceSeries)
		{
			int paletteStepCount = 0;
			bool needToSetPalette = false;
			if (surfaceSeries is ElvaRo.WPF.BindableCharting.Series3D.WaterfallSeries3D)
			{
				ElvaRo.WPF.BindableCharting.Series3D.WaterfallSeries3D surfaceWaterfallSeries = ((ElvaRo.WPF.BindableCharting.Series3D.WaterfallSeries3D)surfaceSeries);
				WaterfallWireframeType surfaceMeshWireframeType = surfaceWaterfallSeries.m_wireframeStyle;
				if (surfaceMeshWireframeType == WaterfallWireframeType.WireframePalettedByY || surfaceMeshWireframeType == WaterfallWireframeType.WireframePalettedByValue)
				{
					needToSetPalette = true;
				}
			}
			else if (surfaceSeries is ElvaRo.WPF.BindableCharting.Series3D.SurfaceGridSeries3D)
			{
				ElvaRo.WPF.BindableCharting.Series3D.SurfaceGridSeries3D surfaceMeshSeries = ((ElvaRo.WPF.BindableCharting.Series3D.SurfaceGridSeries3D)surfaceSeries);
				SurfaceWireframeType3D surfaceMeshWireframeType = surfaceMeshSeries.m_wireframeType;
				if (surfaceMeshWireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
				surfaceMeshWireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
				surfaceMeshWireframeType == SurfaceWireframeType3D.DotsPalettedByValue ||
				surfaceMeshWireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
				{
					needToSetPalette = true;
				}
			}
			else if (surfaceSeries is ElvaRo.WPF.BindableCharting.Series3D.SurfaceMeshSeries3D)
			{
				ElvaRo.WPF.BindableCharting.Series3D.SurfaceMeshSeries3D surfaceMeshSeries = ((ElvaRo.WPF.BindableCharting.Series3D.SurfaceMeshSeries3D)surfaceSeries);
				SurfaceWireframeType3D surfaceMeshWireframeType = surfaceMeshSeries.m_wireframeType;
				if (surfaceMeshWireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
				surfaceMeshWireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
				surfaceMeshWireframeType == SurfaceWireframeType3D.DotsPalettedByValue ||
				surfaceMeshWireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
				{
					needToSetPalette = true;
				}
			}
			if (needToSetPalette)
			{
				// This reads the sorted scaled steps as they stand, without checking them against
				// m_listSteps.
				int validItemCount = surfaceSeries.m_palette.m_listSortedScaledPaletteSteps.Count;
				for (int i = 0; i < validItemCount; i++)
				{
					m_rd.CurrentEffectSetValue("ContourPaletteEntryEndValue[" + i.ToString() + "]", (float)surfaceSeries.m_palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
					m_rd.CurrentEffectSetValue("ContourPaletteEntryColor[" + i.ToString() + "]", surfaceSeries.m_palette.m_listSortedScaledPaletteSteps[i].m_color.ToRawColor4());
					paletteStepCount++;
				}
				m_rd.CurrentEffectSetValue("ContourPaletteEntryCount", paletteStepCount);
			}
		}

		/// <summary>
		/// Draws every 3D series with per-type render state, then all bar series together, and
		/// returns in seriesTitles the title texts collected from point-line and surface drawing.
		/// The palette step count and light counts are passed on to point-line drawing and used to
		/// load the shader effect when none is loaded yet.
		/// </summary>
		private void DrawSeries3D(out System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> seriesTitles, int maxContourPaletteStepCount, int directionalLightCount, int pointLightCount)
		{
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D> series3D = m_view3D.GetAll3DSeries();
			seriesTitles = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			RDLight3DList rdLightList = CreateRELightsList(m_view3D);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, BlendOperation.Add);
			foreach (ElvaRo.WPF.BindableCharting.Series3D.SeriesBase3D s3d in series3D)
			{
				// Owner and lighting are set for each series before its type decides the rest of
				// the render state.
				s3d.SetSubNodeOwners(m_view3D);
				m_rd.SetLighting(rdLightList, m_view3D.m_camera.m_vLocation);

				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
				if (s3d is ElvaRo.WPF.BindableCharting.Series3D.PointLineSeries3D)
				{
					// With drawing clipped to the axes range, back-face culling is turned off
					// while the series draws and set back to counterclockwise afterwards.
					if (m_bClipDrawingOnAxesRange)
					{
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
					}

					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);

					SuppressLightningFromEffect(false);

					System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTitles = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
					DrawPointLineSeries((s3d as ElvaRo.WPF.BindableCharting.Series3D.PointLineSeries3D), out listTitles, maxContourPaletteStepCount, directionalLightCount, pointLightCount);
					seriesTitles.AddRange(listTitles);

					if (m_bClipDrawingOnAxesRange)
					{
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
					}
				}
				else if (s3d is ElvaRo.WPF.BindableCharting.Series3D.SurfaceSeries3DBase)
				{
					// The shader effect is loaded only when none is current; if loading fails, the
					// check below falls back to device transforms.
					if (m_rd.CurrentEffectLoaded() == false)
					{
						m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, maxContourPaletteStepCount, directionalLightCount, pointLightCount, 0));
						if (m_rd.CurrentEffectLoaded())
						{
							m_rd.CurrentEffectSetTechnique("BasicEffect");
							m_rd.CurrentEffectSetValue("WorldViewProjection", m_view3D.m_camera.m_viewAndProjMtx);
							m_rd.CurrentEffectSetValue("EyePosition", m_view3D.m_camera.m_vLocation);
							m_rd.CurrentEffectSetValue("ShaderIndex", 0);
							//Clip planes
							m_rd.CurrentEffectSetValue("XMin", (float)-m_view3D.m_dimensions.m_dWidth / 2.0f);
							m_rd.CurrentEffectSetValue("YMin", (float)-m_view3D.m_dimensions.m_dHeight / 2.0f);
							m_rd.CurrentEffectSetValue("ZMin", (float)-m_view3D.m_dimensions.m_dDepth / 2.0f);
							// Each clip minimum is minus half the view dimension, so width 200
							// gives XMin -100. ClipEnable passes m_bClipDrawingOnAxesRange as 1 or
							// 0.
							m_rd.CurrentEffectSetValue("ClipEnable", m_bClipDrawingOnAxesRange == true ? 1 : 0);
							//Commit all changes
							m_rd.CurrentEffectCommitChanges();
							SetLightingToBasicEffect(m_view3D);
						}
					}

					System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTitles = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);

					if (!m_rd.CurrentEffectLoaded())
					{
						// Without the effect, the series is still drawn after an information
						// message, with the device's lighting, view and projection set directly.
						HandleChartMessage(MessageSeverity.Information, MessageType.ShaderModel3NotSupported, this, "Surface series can't be drawn with all visual effects.", "", false);
						m_rd.SetLighting(rdLightList, m_view3D.m_camera.m_vLocation);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.m_viewMtx);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.m_projectionMtx);
					}

					ElvaRo.WPF.BindableCharting.Series3D.SurfaceSeries3DBase surfaceSeries = s3d as ElvaRo.WPF.BindableCharting.Series3D.SurfaceSeries3DBase;
					// With m_bDisableZTest set, this surface draws without depth testing.
					if (surfaceSeries.m_bDisableZTest)
					{
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
					}
					else
					{
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
					}
					SuppressLightningFromEffect(surfaceSeries.m_bSuppressLighting);
					DrawSurfaceSeries3D(surfaceSeries, out listTitles);

					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
					seriesTitles.AddRange(listTitles);
				}

				// Depth testing and lighting suppression are reset after each series so the next
				// one starts from these defaults.
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
				SuppressLightningFromEffect(false);
			}

			// Bar series require particular intervening logic, draw all in one function call.
			System.Collections.Generic.List<ElvaRo.WPF.BindableCharting.Series3D.BarSeries3D> seriesWithBars = m_view3D.GetAllBarSeries();
			if (seriesWithBars.Count > 0)
			{
				if (m_bClipDrawingOnAxesRange)
				{
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
				}

				// Bars are prepared together before any is drawn, and culling is handled as for
				// point-line series.
				PrepareBarSeriesForDrawing(seriesWithBars);
				DrawBarSeries3D(seriesWithBars);

				if (m_bClipDrawingOnAxesRange)
				{
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
				}
			}
		}
	}
}
