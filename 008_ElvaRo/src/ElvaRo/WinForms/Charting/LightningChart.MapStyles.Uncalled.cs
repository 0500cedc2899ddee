// First-commit members of LightningChart.MapStyles.cs, moved here verbatim (kept out of the build): a rewrite of the map passes (region
// building CreateMapRegion, RenderMap/RenderMaps, RenderAndRestoreMap, the offscreen layer cache CreateMapLayers, RenderHover, path
// moving UpdateOffSet/PathProcessMove, CloneLineStyle) on names no part declares (Region PathListOffset/DrawListPath/TitleRendering,
// Map m_videoMemoryIndex/OffsetX/OffsetY/m_regionHover, m_rd.SetScissorBox/PolygonMode/SetRenderingTarget/MovePath, ViewXY
// m_chartInteriorRectInsideBorder, AxisX sweepingFullWidth, ProcessedGraphicsText, RenderingRoutines, ...); nothing calls them. The map
// passes the chart runs are the joined DrawMapGeometry/DrawMapGeometryWithIntensitySeries/DrawMapAsNonOptimized/DrawMapAsCached/
// DrawHighlightedMapItem (LightningChart.XYAndMapRendering.cs, from 016). LightningChart.AxisProjection3D.cs keeps AssignDrawingStyles and
// UpdatePathGeometry_GeometryIntersectsWithRectangle, which the map passes call.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesXY;
using static ElvaRo.WinForms.Charting.Views.RenderOptionsCommon;
using static ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using static ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Builds the label, outline contours and fill paths of one map region in pixel space. The
		/// region is added to listRegionsOutput when anything is to be drawn. bDoDispose is passed
		/// by ref and only ever set to true here, so once one region forces a label re-measure, the
		/// caller's variable stays true.
		/// </summary>
		private void CreateMapRegion(int iLayerIndex, Map map, AxisY axisY, float fTempPixelOffsetX, float fTempPixelOffsetY, double dXMin, double dXMax, double dYMin, double dYMax, List<Region> listRegionsOutput, ref bool bDoDispose, Region region)
		{
			List<ProcessedGraphicsPath> listContourPaths = new List<ProcessedGraphicsPath>(200);
			float fPathMinX = float.MaxValue;
			float fPathMinY = float.MaxValue;
			float fPathMaxX = float.MinValue;
			float fPathMaxY = float.MinValue;
			MapLayer mapLayer = map.Layers[iLayerIndex];
			AxisX axisXLocal = map.AxisX;
			ViewAspectRatio viewAspectRatio = ViewAspectRatio.Off;
			if ((map.m_Parent != null) && (map.ViewXY.m_zoomPanOptions != null))
			{
				viewAspectRatio = map.ViewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
			}
			// In these cases the pixel geometry is recomputed from the map coordinates. In all
			// other cases the cached paths are only shifted by the map offset further down.
			bool bUpdateGeometry = (this.m_viewXY.m_mouseAction == View2D.MouseAction.WheelZoomAll || this.m_viewXY.m_mouseAction == View2D.MouseAction.WheelZoomDirection || this.m_viewXY.m_bResizing || this.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || this.m_bTriggerGDIRender || region.MustBeUpdate || region.PathListOffset == null || viewAspectRatio == ViewAspectRatio.AutoLatitude || map.RecalculateOffSetLabel);
			bool bCreated = false;
			if (bUpdateGeometry)
			{
				// Disposed and nulled together, because the null checks further down rely on these
				// fields being null to rebuild them.
				ProcessedGraphicsPath.DisposeAll(region.DrawListPath);
				ProcessedGraphicsPath.DisposeAll(region.DrawListRegionsRegions);
				ProcessedGraphicsPath.DisposeAll(region.PathListOffset);
				region.DrawListPath = null;
				region.DrawListRegionsRegions = null;
				region.PathListOffset = null;
				region.PathBoundingRectangles = null;
			}
			RenderingFont font = null;
			ColorRD colorRD = ColorRD.Black;
			double dblAngle = 0;
			MapItemTitle itemNameTextStyle = null;
			bool bDrawItemName = true;
			// Only lake, land and Other region layers get name labels. Every other layer type
			// leaves bDrawItemName false.
			if (mapLayer.m_layerType == MapLayer.LayerType.Lake)
			{
				itemNameTextStyle = map.m_lakeOptions.m_itemNameTextStyle;
				bDrawItemName = itemNameTextStyle.m_bVisible;
				font = itemNameTextStyle.m_font;
				colorRD = itemNameTextStyle.m_color;
				dblAngle = itemNameTextStyle.m_dAngle;
			}
			else if (mapLayer.m_layerType == MapLayer.LayerType.Land)
			{
				itemNameTextStyle = map.m_landOptions.m_itemNameTextStyle;
				bDrawItemName = itemNameTextStyle.m_bVisible;
				font = itemNameTextStyle.m_font;
				colorRD = itemNameTextStyle.m_color;
				dblAngle = itemNameTextStyle.m_dAngle;
			}
			else if (mapLayer.m_layerType == MapLayer.LayerType.Other && mapLayer is RegionLayer)
			{
				itemNameTextStyle = map.m_otherOptions.m_itemNameTextStyle;
				bDrawItemName = itemNameTextStyle.m_bVisible;
				font = itemNameTextStyle.m_font;
				colorRD = itemNameTextStyle.m_color;
				dblAngle = itemNameTextStyle.m_dAngle;
			}
			else
			{
				bDrawItemName = false;
			}
			if (bDrawItemName)
			{
				PointFloat[] aptptgeomOrig = new PointFloat[] { RenderingRoutines.ClonePoint(region.PointGeometricCenter) };
				PointFloat ptLabel = this.m_viewXY.TransformXY2Pixels(aptptgeomOrig, fTempPixelOffsetX, fTempPixelOffsetY, dXMin, dXMax, map.AxisX, axisY)[0];
				ProcessedGraphicsText aprgrTitle = new ProcessedGraphicsText(region, null, region.m_strName, ptLabel, font, colorRD, TextAlignmentRD.Center, TextAlignmentRD.Center, dblAngle, ref region.TitleRendering, false);
				// Text is measured only when forced. Otherwise the size kept in TitleRendering is
				// reused and only its position changes.
				bDoDispose = bDoDispose || region.MustBeUpdateTitle;
				if (bDoDispose)
				{
					region.MustBeUpdateTitle = false;
					region.TitleRendering = this.CallbackTextStrWidthHeight(aprgrTitle.Font, aprgrTitle.Text);
					aprgrTitle.Bounds = region.TitleRendering;
				}
				region.TitleRendering.Location = new PointFloat(0, 0);
				// Centres the label on ptLabel. A 40 x 12 label at (100, 50) gets its top-left
				// corner at (80, 44).
				region.TitleRendering.MoveRectFloat(ptLabel.X - region.TitleRendering.Width / 2, ptLabel.Y - region.TitleRendering.Height / 2);
				// These five lists are parallel, with one entry per label in the same order. Add
				// to all of them or to none.
				this.m_listPathMaps.Add(aprgrTitle);
				this.m_listPathMapsMaxSize.Add(region.TitleRendering);
				this.m_colPathMapsAngle.Add(dblAngle);
				this.m_listPathMapsTextShadow.Add(itemNameTextStyle.m_shadow);
				this.m_listLayersIndex.Add(iLayerIndex);
				bCreated = true;
			}
			LineStyle lineStyle = null;
			bool bShowLine = false;
			AssignDrawingStyles(map, region, mapLayer, ref bShowLine, ref lineStyle);
			RegionLayer regionLayerLocal = mapLayer as RegionLayer;
			// Cleared on every call, so contours exist only for passes that rebuilt the geometry.
			region.DrawListRegionsContour.Clear();
			if (bUpdateGeometry)
			{
				if (bShowLine && lineStyle != null)
				{
					int iCount = region.PathListRegionsIntersectAxis.Length;
					PointFloat[] aptptgeom = null;
					// Bounds are reset once for all parts, so the visibility test below checks the
					// box around every part transformed so far, not just the current one.
					fPathMinX = float.MaxValue;
					fPathMinY = float.MaxValue;
					fPathMaxX = float.MinValue;
					fPathMaxY = float.MinValue;
					for (int i = 0; i < iCount; i++)
					{
						aptptgeom = region.PathListRegionsIntersectAxis[i];
						// A part with fewer than two points cannot form a line.
						if (aptptgeom == null || aptptgeom.Length < 2)
						{
							continue;
						}
						float fAxisMin = (float)dXMin;
						float fAxisMax = (float)dXMax;
						float fAxisMinY = (float)dYMin;
						float fAxisMaxY = (float)dYMax;
						PointFloat ptTester = aptptgeom[0];
						// The cheap test comes first: a part whose first point lies inside the
						// axis range skips the segment-by-segment intersection test.
						if (!(fAxisMin <= ptTester.X && ptTester.X <= fAxisMax && fAxisMinY <= ptTester.Y && ptTester.Y <= fAxisMaxY) && !UpdatePathGeometry_GeometryIntersectsWithRectangle(aptptgeom, ptTester, fAxisMin, fAxisMaxY, fAxisMax, fAxisMinY))
						{
							continue;
						}
						PointFloat[] aptptg = null;
						if (region.PathListOffset == null)
						{
							aptptg = this.m_viewXY.TransformXY2Pixels(aptptgeom, fTempPixelOffsetX, fTempPixelOffsetY, dXMin, dXMax, map.AxisX, axisY);
							aptptg = m_rd.ConvexHullAngle(aptptg, true);
							int itmox = aptptg.Length;
							for (int index = 0; index < itmox; index++)
							{
								if (aptptg[index].X < fPathMinX)
								{
									fPathMinX = aptptg[index].X;
								}
								if (aptptg[index].X > fPathMaxX)
								{
									fPathMaxX = aptptg[index].X;
								}
								if (aptptg[index].Y < fPathMinY)
								{
									fPathMinY = aptptg[index].Y;
								}
								if (aptptg[index].Y > fPathMaxY)
								{
									fPathMaxY = aptptg[index].Y;
								}
							}
						}
						// A part whose pixel box lies wholly outside the plot interior gets no
						// path.
						if (fPathMaxX < m_viewXY.m_chartInteriorRectInsideBorder.Left || m_viewXY.m_chartInteriorRectInsideBorder.Right < fPathMinX || fPathMaxY < m_viewXY.m_chartInteriorRectInsideBorder.Top || m_viewXY.m_chartInteriorRectInsideBorder.Bottom < fPathMinY)
						{
							continue;
						}
						if (aptptg != null)
						{
							listContourPaths.Add(this.m_rd.CreateProcessedGraphicsPath(aptptg, false, (float)lineStyle.m_dWidth, RenderingRoutines.Patterns(lineStyle.m_enumPattern), lineStyle.m_iPatternScale, (LineAntialiasingRD)lineStyle.m_enumAntiAliasing, lineStyle.natja.ToArgb(), lineStyle.m_enumShadingStyle, true, false, false));
							region.DrawListRegionsContour.Add(aptptg);
						}
						bCreated = true;
					}
				}
			}
			// A rebuild stores the new contour paths, possibly as an empty array. Otherwise the
			// cached ones are moved by the map offset.
			if (region.PathListOffset == null || bUpdateGeometry)
			{
				ProcessedGraphicsPath.DisposeAll(region.PathListOffset);
				region.PathListOffset = listContourPaths.ToArray();
			}
			else
			{
				float fOffsetX = map.OffsetX;
				float fOffsetY = map.OffsetY;
				for (int iMapsGeom = region.PathListOffset.Length, i = 0; i < iMapsGeom; i++)
				{
					this.PathProcessMove(region.PathListOffset[i], fOffsetX, fOffsetY);
				}
			}
			// The fill paths are also rebuilt if any of their caches is missing, even when the
			// outline geometry was not.
			bUpdateGeometry = bUpdateGeometry || region.DrawListPath == null || region.DrawListRegionsRegions == null || region.PathBoundingRectangles == null;
			if (regionLayerLocal != null && regionLayerLocal.m_drawStyleRegion != RegionLayer.DrawStyle.None && bUpdateGeometry)
			{
				int iCount = region.PathListRegions.Length;
				PointFloat[][] aptptgeomarr = region.PathListRegions;
				// Discards the outline contours gathered above. From here the list holds one
				// contour per drawn fill part.
				region.DrawListRegionsContour.Clear();
				region.DrawMinX = int.MaxValue;
				region.DrawMinY = int.MaxValue;
				region.DrawMaxX = int.MinValue;
				region.DrawMaxY = int.MinValue;
				List<ProcessedGraphicsPath> listPathCreated = new List<ProcessedGraphicsPath>(iCount);
				List<bool> listIndexesWhichUseRegportGraphics = new List<bool>(iCount);
				List<RectangleRD> listBoundingRectangles = new List<RectangleRD>(iCount);
				bool bRegionGeometryIsOutsideOfAxis = false;
				for (int i = 0; i < iCount; i++)
				{
					PointFloat[] aptptgeom = aptptgeomarr[i];
					// A part with fewer than three points cannot enclose an area.
					if (aptptgeom.Length < 3)
						continue;
					float fAxisMin = (float)dXMin;
					float fAxisMax = (float)dXMax;
					float fAxisMinY = (float)dYMin;
					float fAxisMaxY = (float)dYMax;
					PointFloat ptTester = aptptgeom[0];
					//check whether the first point of the shape is inside rectangle, if so, then just pass the same shape without any processing to viewxy
					if (!(fAxisMin <= ptTester.X && ptTester.X <= fAxisMax && fAxisMinY <= ptTester.Y && ptTester.Y <= fAxisMaxY) && !UpdatePathGeometry_GeometryIntersectsWithRectangle(aptptgeom, ptTester, fAxisMin, fAxisMaxY, fAxisMax, fAxisMinY))
					{
						bRegionGeometryIsOutsideOfAxis = true;
						continue;
					}
					fPathMinX = float.MaxValue;
					fPathMinY = float.MaxValue;
					fPathMaxX = float.MinValue;
					fPathMaxY = float.MinValue;
					PointFloat[] aptptg = this.m_viewXY.TransformXY2Pixels(aptptgeom, fTempPixelOffsetX, fTempPixelOffsetY, dXMin, dXMax, axisXLocal, axisY);
					int iCount2 = aptptg.Length;
					for (int j = 0; j < iCount2; j++)
					{
						float fMapPointX = aptptg[j].X;
						float fMapPointY = aptptg[j].Y;
						if (fMapPointX < fPathMinX)
						{
							fPathMinX = fMapPointX;
						}
						if (fMapPointX > fPathMaxX)
						{
							fPathMaxX = fMapPointX;
						}
						if (fMapPointY < fPathMinY)
						{
							fPathMinY = fMapPointY;
						}
						if (fMapPointY > fPathMaxY)
						{
							fPathMaxY = fMapPointY;
						}
					}
					if (fPathMaxX < m_viewXY.m_chartInteriorRectInsideBorder.Left || m_viewXY.m_chartInteriorRectInsideBorder.Right < fPathMinX || fPathMaxY < m_viewXY.m_chartInteriorRectInsideBorder.Top || m_viewXY.m_chartInteriorRectInsideBorder.Bottom < fPathMinY)
					{
						bRegionGeometryIsOutsideOfAxis = true;
					}
					else
					{
						bool bUseRegionGraphics = false;
						if (region.RegionIndexesWhichShouldBeColored != null)
						{
							// Compares against i, the part's index in PathListRegions, not its
							// position in listPathCreated, since skipped parts leave gaps.
							for (int j = 0; j < region.RegionIndexesWhichShouldBeColored.Length; j++)
							{
								if (region.RegionIndexesWhichShouldBeColored[j] == i)
								{
									bUseRegionGraphics = true;
								}
							}
						}
						// listBoundingRectangles, listPathCreated and
						// listIndexesWhichUseRegportGraphics grow together and stay index-aligned.
						listBoundingRectangles.Add(new RectangleRD(fPathMinX, fPathMinY, fPathMaxX - fPathMinX, fPathMaxY - fPathMinY));
						if (region.DrawMaxX < fPathMaxX)
						{
							// Draw bounds are truncated to whole pixels, e.g. 120.8 becomes 120.
							region.DrawMaxX = (int)fPathMaxX;
						}
						if (region.DrawMaxY < fPathMaxY)
						{
							region.DrawMaxY = (int)fPathMaxY;
						}
						if (fPathMinX < region.DrawMinX)
						{
							region.DrawMinX = (int)fPathMinX;
						}
						if (fPathMinY < region.DrawMinY)
						{
							region.DrawMinY = (int)fPathMinY;
						}
						ProcessedGraphicsPath aprgr2 = null;
						// Reversing exactly one axis mirrors the shape and flips its winding,
						// while reversing both keeps it, hence the XOR.
						this.m_rd.CreateProcessedGraphicsPath(ref aprgr2, aptptg, ColorRD.Beige, axisXLocal.m_bReversed ^ axisY.m_bReversed);
						listPathCreated.Add(aprgr2);
						listIndexesWhichUseRegportGraphics.Add(bUseRegionGraphics);
						// Assumes PathListRegionsIntersectAxis has an entry for every index of
						// PathListRegions.
						PointFloat[] aptptMap = this.m_viewXY.TransformXY2Pixels(region.PathListRegionsIntersectAxis[i], fTempPixelOffsetX, fTempPixelOffsetY, dXMin, dXMax, axisXLocal, axisY);
						region.DrawListRegionsContour.Add(aptptMap);
					}
				}
				// Any part skipped as outside the view is absent from the cached paths, and
				// shifting the cache by the map offset can never bring it back. The region is
				// therefore flagged for a full rebuild on the next pass.
				region.MustBeUpdate = bRegionGeometryIsOutsideOfAxis;
				if (listPathCreated.Count > 0)
				{
					bCreated = true;
					region.DrawListPath = listPathCreated.ToArray();
					region.RegionIndexesWhichUseRegportGraphics = listIndexesWhichUseRegportGraphics.ToArray();
					// The previous combined path is disposed before being replaced.
					if (region.DrawListRegionsRegions != null)
					{
						RenderingRoutines.DisposePath(region.DrawListRegionsRegions);
					}
					region.DrawListRegionsRegions = this.m_rd.PathIndexed(listPathCreated, false, false, false);
					region.PathBoundingRectangles = listBoundingRectangles.ToArray();
				}
				// The region is output only when a label, an outline or a fill was produced.
				if (bCreated)
				{
					listRegionsOutput.Add(region);
				}
			}
			else
			{
				// On this cached path, everything from the previous pass is shifted by the same
				// offset. The combined indexed path is then rebuilt from the moved parts so both
				// stay in step.
				this.UpdateOffSet(region.DrawListPath, map.OffsetX, map.OffsetY);
				List<ProcessedGraphicsPath> listTempPPG = new List<ProcessedGraphicsPath>(region.DrawListPath);
				region.DrawListRegionsRegions = this.m_rd.PathIndexed(listTempPPG, false, false, false);
				listTempPPG.Clear();
				if (region.PathBoundingRectangles != null)
				{
					for (int i = region.PathBoundingRectangles.Length, j = 0; j < i; j++)
					{
						region.PathBoundingRectangles[j].MoveRectFloat(map.OffsetX, map.OffsetY);
					}
				}
				region.DrawMaxX += map.OffsetX;
				region.DrawMaxY += map.OffsetY;
				region.DrawMinX += map.OffsetX;
				region.DrawMinY += map.OffsetY;
				listRegionsOutput.Add(region);
			}
		}
		/// <summary>
		/// Moves all given paths by an offset.
		/// </summary>
		/// <param name="aPaths">Paths to move.</param>
		/// <param name="fOffsetX">Offset in X direction.</param>
		/// <param name="fOffsetY">Offset in Y direction.</param>
		private void UpdateOffSet(ProcessedGraphicsPath[] aPaths, float fOffsetX, float fOffsetY)
		{
			// A null array, a null path or a missing renderer leaves everything unmoved.
			if (aPaths == null)
			{
				return;
			}
			for (int iCount = aPaths.Length, i = 0; i < iCount; i++)
			{
				this.PathProcessMove(aPaths[i], fOffsetX, fOffsetY);
			}
		}
		/// <summary>
		/// Moves one path by an offset.
		/// </summary>
		/// <param name="path">Path to move.</param>
		/// <param name="fOffsetX">Offset in X direction.</param>
		/// <param name="fOffsetY">Offset in Y direction.</param>
		private void PathProcessMove(ProcessedGraphicsPath path, float fOffsetX, float fOffsetY)
		{
			if (path == null || this.m_rd == null)
			{
				return;
			}
			this.m_rd.MovePath(path, fOffsetX, fOffsetY);
		}
		/// <summary>
		/// Clone a line style and returns it.
		/// </summary>
		/// <param name="ls">LineStyle to be cloned.</param>
		/// <returns>The cloned line style.</returns>
		private LineStyle CloneLineStyle(LineStyle ls)
		{
			// The copy has no owner node and takes only these six fields.
			LineStyle newLineStyle = new LineStyle((IChartNode)null);
			newLineStyle.natja = ls.natja;
			newLineStyle.m_enumAntiAliasing = ls.m_enumAntiAliasing;
			newLineStyle.m_enumShadingStyle = ls.m_enumShadingStyle;
			newLineStyle.m_enumPattern = ls.m_enumPattern;
			newLineStyle.m_dWidth = ls.m_dWidth;
			newLineStyle.m_iPatternScale = ls.m_iPatternScale;
			return newLineStyle;
		}
		#region Draw Map
		private void RenderMap()
		{
			#region checks
			// Each failed precondition sets m_bMapsChanged so a later pass tries again. MapType
			// None returns without it because there is nothing to draw.
			if (this.m_viewXY == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (this.m_rd == null || !this.m_rd.IsValid())
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (this.m_viewXY.m_listXAxes == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (this.m_viewXY.m_listYAxes == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			Map map = this.m_viewXY.m_map;
			if (map == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (map.m_mapType == Map.MapType.None)
			{
				return;
			}
			// Makes one attempt to build the layers, then checks again.
			if (map.Layers == null)
			{
				this.m_bMapsChanged = true;
				this.UpdateMaps();
			}
			if (map.Layers == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (map.AxisX == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (map.AxisY == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			#endregion
			// Uses Fill mode for a reversed Y axis and Line otherwise. The mode is always put back
			// to Line before returning.
			if (map.AxisY.m_bReversed)
			{
				m_rd.PolygonMode(PolygonFace.FrontAndBack, PolygonModeType.Fill);
			}
			else
			{
				m_rd.PolygonMode(PolygonFace.FrontAndBack, PolygonModeType.Line);
			}
			// CombinedLayers draws through a cached rendering target. Otherwise layers and hover
			// are drawn directly, clipped to the inner plot rectangle.
			if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers)
			{
				this.m_rd.SetScissorBox(this.m_viewXY.m_chartInteriorRectOutsideBorder);
				CreateMapLayers(map, 0, map.Layers.Length - 1);
			}
			else
			{
				this.m_rd.SetScissorBox(this.m_viewXY.m_chartInteriorRectInsideBorder);
				this.RenderAndRestoreMap(map);
			}
			m_rd.PolygonMode(PolygonFace.FrontAndBack, PolygonModeType.Line);
		}
		/// <summary>
		/// Draws the lower layers first, then one pass per X axis, then the upper layers and the
		/// hover highlight.
		/// </summary>
		private void RenderMaps(bool bChartVideoMemory)
		{
			#region checks
			if (this.m_viewXY == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (this.m_rd == null || !this.m_rd.IsValid())
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (this.m_viewXY.m_listXAxes == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (this.m_viewXY.m_listYAxes == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			Map map = this.m_viewXY.m_map;
			if (map == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (map.m_mapType == Map.MapType.None)
			{
				return;
			}
			if (map.Layers == null)
			{
				this.m_bMapsChanged = true;
				this.UpdateMaps();
			}
			if (map.Layers == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (map.AxisX == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			if (map.AxisY == null)
			{
				this.m_bMapsChanged = true;
				return;
			}
			#endregion
			// Layers before this index are drawn under the per-axis passes, and the rest over
			// them.
			int iRenderIntensityIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;
			bool bProcess = ((map.m_mapType != Map.MapType.None) && (map.Layers != null));
			if (bProcess)
			{
				m_rd.SetScissorBox(this.m_viewXY.m_chartInteriorRectInsideBorder);
				// Same XOR rule as for path winding: one reversed axis mirrors the polygons, two
				// cancel out.
				if (map.AxisY.m_bReversed ^ map.AxisX.m_bReversed)
				{
					m_rd.PolygonMode(PolygonFace.FrontAndBack, PolygonModeType.Fill);
				}
				else
				{
					m_rd.PolygonMode(PolygonFace.FrontAndBack, PolygonModeType.Line);
				}
				CreateMapLayers(map, 0, iRenderIntensityIndex - 1); //draw below
				m_rd.PolygonMode(PolygonFace.FrontAndBack, PolygonModeType.Line);
			}
			if (m_viewXY.m_listXAxes != null)
				foreach (AxisX axisX in m_viewXY.m_listXAxes)
				{
					// Sweeping axes are drawn in up to two clipped passes, one on each side of the
					// sweep gap.
					if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
						int iCase = 1;
						double axisLength = axisX.m_dMaximum - axisX.m_dMinimum;
						double dSweepLength = axisX.m_dSweepingGapPercents * axisLength / 100.0;
						// Example: minimum 0, maximum 100 and a 10 % gap give a sweep length of
						// 10. A scroll position of 105 is beyond 90, so this is case 2. The first
						// pass runs from user X 15 (105 - 100 + 10) to the right edge. The second
						// pass uses the range shifted by 100 and is clipped up to user X 5 (105 -
						// 100). The band from 5 to 15 is left empty.
						if (axisX.m_dScrollPos > axisX.m_dMaximum - dSweepLength)
						{
							iCase = 2;
						}
						if (iCase == 1)
						{
							axisX.sweepingFullWidth = this.m_viewXY.m_chartInteriorRectInsideBorder;
							m_rd.SetScissorBox(axisX.sweepingFullWidth);
							this.RenderMapOnAxis(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, iCase, bChartVideoMemory, false);
							m_rd.SetScissorBox(RectangleRD.Empty);
						}
						else
						{
							double dCoord1 = axisX.m_dScrollPos - axisLength + dSweepLength;
							axisX.sweepingFullWidth.X = MathRoutines.RoundToInt(axisX.CoordFromUserToPix(dCoord1, false, null));
							axisX.sweepingFullWidth.Y = this.m_viewXY.m_chartInteriorRectInsideBorder.Y;
							axisX.sweepingFullWidth.Height = this.m_viewXY.m_chartInteriorRectInsideBorder.Height;
							axisX.sweepingFullWidth.Width = this.m_iChartWidth - this.m_viewXY.m_iMarginRight - axisX.sweepingFullWidth.X;
							if (axisX.sweepingFullWidth.Width > 0) //fix exception assertion
							{
								m_rd.SetScissorBox(axisX.sweepingFullWidth);
								this.RenderMapOnAxis(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, dCoord1, iCase, bChartVideoMemory, false);

								axisX.sweepingFullWidth.Y = 0.0f;
								axisX.sweepingFullWidth.Height = this.m_iChartHeight;
								axisX.sweepingFullWidth.Width = this.m_iChartWidth - axisX.sweepingFullWidth.X;

								m_rd.SetScissorBox(RectangleRD.Empty);
							}
							RectangleRD rect1 = this.m_viewXY.m_chartInteriorRectInsideBorder;
							axisX.sweepingEndWidth.X = rect1.X;
							axisX.sweepingEndWidth.Y = rect1.Y;
							axisX.sweepingEndWidth.Height = rect1.Height;
							int iSeriesWidth1 = MathRoutines.RoundToInt(axisX.CoordFromUserToPix(axisX.m_dScrollPos - axisLength, false, null)); //right width pixel of rectangle
							int iCasesCount = MathRoutines.RoundToInt((this.m_iChartWidth - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);
							// If the end rectangle plus the gap in pixels would run past the right
							// margin, its left edge moves right by the excess, which narrows it.
							if (iSeriesWidth1 + iCasesCount > this.m_iChartWidth - this.m_viewXY.m_iMarginRight)
							{
								axisX.sweepingEndWidth.X += (iSeriesWidth1 + iCasesCount) - (m_iChartWidth - this.m_viewXY.m_iMarginRight);
							}
							axisX.sweepingEndWidth.Width = iSeriesWidth1 - axisX.sweepingEndWidth.X; //width of rectangle
							if (axisX.sweepingEndWidth.Width > 0) //fix exception assertion
							{
								m_rd.SetScissorBox(axisX.sweepingEndWidth);
								this.RenderMapOnAxis(axisX, axisX.m_dMinimum + axisLength, axisX.m_dMaximum + axisLength, 1, axisX.m_dMinimum + axisLength, iCase, bChartVideoMemory, false);
								axisX.sweepingEndWidth.Height = this.m_iChartHeight;

								m_rd.SetScissorBox(RectangleRD.Empty);
							}
						}
					}
					else
					{
						axisX.sweepingFullWidth = this.m_viewXY.m_chartInteriorRectInsideBorder;
						m_rd.SetScissorBox(axisX.sweepingFullWidth);
						this.RenderMapOnAxis(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, 1, bChartVideoMemory, false);
						m_rd.SetScissorBox(RectangleRD.Empty);
					}
				}
			if (bProcess)
			{
				m_rd.SetScissorBox(this.m_viewXY.m_chartInteriorRectInsideBorder);
				if (map.AxisY.m_bReversed ^ map.AxisX.m_bReversed)
				{
					m_rd.PolygonMode(PolygonFace.FrontAndBack, PolygonModeType.Fill);
				}
				else
				{
					m_rd.PolygonMode(PolygonFace.FrontAndBack, PolygonModeType.Line);
				}
				RenderMapLayers(map, iRenderIntensityIndex, map.Layers.Length - 1);
				RenderHover(map);
			}
		}
		/// <summary>
		/// Draws the whole layer range and the hover directly, without the offscreen target.
		/// </summary>
		private void RenderAndRestoreMap(Map map)
		{
			if (this.m_viewXY == null || this.m_rd == null || !this.m_rd.IsValid() || map == null)
			{
				return;
			}
			this.RenderMap(map);
			this.RenderMapLayers(map, 0, map.Layers.Length - 1);
			this.RenderHover(map);
		}
		#region drawing speed - makeGDIimages
		/// <summary>
		/// Draws the given layers once into an offscreen target of chart size and afterwards only
		/// composites that target. While the target exists, the layer range passed in is not
		/// rendered again.
		/// </summary>
		private void CreateMapLayers(Map map, int iLayerIndexBegin, int iLayerIndexEnd)
		{
			if (map == null)
			{
				return;
			}
			// No target is created for a zero-sized chart.
			if (this.m_iChartWidth == 0 || this.m_iChartHeight == 0)
			{
				return;
			}
			RectangleRD rectSource = new RectangleRD(m_viewXY.m_chartInteriorRectInsideBorder.Location, m_viewXY.m_chartInteriorRectInsideBorder.Size);
			if (0 <= map.m_videoMemoryIndex)
			{
				// Composites the cached image. If that fails, the target is released and nothing
				// is drawn this pass.
				if (!m_rd.SetRenderingTarget(map.m_videoMemoryIndex, 0, 0, this.m_iChartWidth, this.m_iChartHeight, ref rectSource))
				{
					RenderingRoutines.ReleaseVideoMemory(this, ref map.m_videoMemoryIndex);
					return;
				}
				else
				{
					this.RenderHover(map);
					return;
				}
			}
			map.m_videoMemoryIndex = m_rd.CreateRenderingTarget(this.m_iChartWidth, this.m_iChartHeight);
			// The current target is saved so drawing can return to it once the offscreen image is
			// complete.
			int iRenderingTargetRestore = m_rd.GetCurrentRenderingTarget();
			m_rd.SetRenderingTarget(0, ref map.m_videoMemoryIndex, false);
			m_rd.Clear(ColorRD.Transparent, 0f, 0);
			RectangleRD rectPrevChartInteriorRectInsideBorder = new RectangleRD(m_viewXY.m_chartInteriorRectOutsideBorder.Location, m_viewXY.m_chartInteriorRectOutsideBorder.Size);
			// The background is drawn with the outer border rectangle moved one pixel up and left.
			// The rectangle is restored before the map is drawn.
			m_viewXY.m_chartInteriorRectOutsideBorder = new RectangleRD(m_viewXY.m_chartInteriorRectOutsideBorder.X - 1, m_viewXY.m_chartInteriorRectOutsideBorder.Y - 1, m_viewXY.m_chartInteriorRectOutsideBorder.Width, m_viewXY.m_chartInteriorRectOutsideBorder.Height);
			this.RenderBackground();
			m_viewXY.m_chartInteriorRectOutsideBorder = rectPrevChartInteriorRectInsideBorder;
			this.RenderMap(map);
			m_rd.SetScissorBox(m_viewXY.m_chartInteriorRectOutsideBorder);
			this.RenderMapLayers(map, iLayerIndexBegin, iLayerIndexEnd);
			// With CombinedLayers and index -1, the intensity series also goes into the cached
			// image.
			if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers && map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
			{
				this.RenderMapIntesityBehind(map);
			}
			m_rd.EnableScissorBox(false);
			m_rd.SetRenderingTarget(0, ref iRenderingTargetRestore, true);
			iRenderingTargetRestore = -1;
			if (m_rd.SetRenderingTarget(map.m_videoMemoryIndex, 0, 0, this.m_iChartWidth, this.m_iChartHeight, ref rectSource))
			{
				this.RenderHover(map);
			}
			else
			{
				RenderingRoutines.ReleaseVideoMemory(this, ref map.m_videoMemoryIndex);
			}
		}
		/// <summary>
		/// Draws the highlight for the hovered region or line on top, clipped to the plot interior.
		/// </summary>
		private void RenderHover(Map map)
		{
			if (map.m_regionHover != null)
			{
				m_rd.SetScissorBox(m_viewXY.m_chartInteriorRectInsideBorder);
				if (map.m_regionHover is Region)
				{
					if (map.m_mouseOverHighLight == Highlight.Blink)
					{
						// Blink uses the start colour and counts frames in m_debug_blinkCount.
						m_fillDrawTemp.m_color = m_debug_blinkStart;
						m_debug_blinkCount++;
					}
					else if (map.m_mouseOverHighLight == Highlight.Simple)
					{
						m_fillDrawTemp.m_color = map.m_colorSimpleHighlight;
					}
					this.ProcessDrawPath(map, map.m_iMapHoverIndex, false, map.m_bApplyHighlightsOverlayModeOnly, true, map.m_regionHover as Region);
				}
				else if (map.m_regionHover is Line)
				{
					if (map.m_mouseOverHighLight == Highlight.Blink)
					{
						m_debug_blinkCount++;
					}
					Line lineHover = map.m_regionHover as Line;
					int iLineColorRGB = m_fillDrawTemp.m_color.ToArgb();
					for (int i = lineHover.m_apathmap.Length, i2 = 0; i2 < i; i2++)
					{
						// The highlight colour is set only for this draw, and the previous path
						// colour is restored afterwards.
						int prev = m_rd.SetPathColor(lineHover.m_apathmap[i2], iLineColorRGB);
						m_rd.DrawObject(lineHover.m_apathmap[i2]);
						m_rd.SetPathColor(lineHover.m_apathmap[i2], prev);
					}
				}
			}
		}
		#endregion

		#endregion
	}
}
