/*
 * Draws the horizontal value scale of surface, waterfall and intensity legends, and also legend
 * checkboxes and grid labels, as part of the chart control's legend rendering.
 * RenderHorizontalSurfaceScale walks the resolved palette steps from left to right. It sizes each
 * colored segment by its share of the value span, fills it through FillLegendScaleRectangle,
 * overlays a wireframe sample through DrawHorizontalScaleWireframe, and can add a contour-colored
 * divider after it. Boundary value labels are appended in pairs to the caller's ChartLabel and
 * Text lists, and OverlapsAnyLabel decides which of them are skipped. The wireframe helpers copy
 * the series line style, pick a path builder by wireframe type and return paths that the
 * Draw*ScaleWireframe methods merge, draw and release.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using ElvaRo.DirectX;
using ElvaRo.DirectXInit;
using ElvaRo.LogicalLayer;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Colors;
using ElvaRo.WinForms.Charting.GDI;
using ElvaRo.WinForms.Charting.Labels;
using ElvaRo.WinForms.Charting.Layers;
using ElvaRo.WinForms.Charting.Primitives;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.TextManipulation;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Fills one scale segment; with the FromSurfacePoints style it is sliced into stacked
		/// bands, one per pair of neighbouring ColorSpectrumArray entries, each a gradient between
		/// those two colors, so the segment reproduces the whole spectrum.
		/// </summary>
		private void FillLegendScaleRectangle(SurfaceFillStyle fillStyle, RectangleRD bounds, Fill fill, RectangleRD clipBounds)
		{
			if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
			{
				// Height of each band: the spectrum's N colors give N-1 bands, and the loop
				// advances the band's top edge by this amount.
				float iIteration = bounds.Height / (ColorSpectrumArray.Length - 1);
				float xMin = bounds.Y;
				for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
				{
					RectangleRD rectangleRd = new RectangleRD(bounds.X, xMin, bounds.Width, iIteration);
					// The band's main color comes from the next spectrum entry and its gradient
					// color from the current one, so neighbouring bands meet on the same color.
					fill.m_color = ColorSpectrumArray[i + 1];
					fill.m_colorGradient = ColorSpectrumArray[i];
					FillRectangle(rectangleRd, fill, true, clipBounds);
					xMin += iIteration;
				}
			}
			else
			{
				FillRectangle(bounds, fill, true, clipBounds);
			}
		}
		
		/// <summary>
		/// Lays out the scale as adjacent segments, one per resolved palette step, starting at (x,
		/// y) plus offset and border width. The segment widths add up to the scale length minus the
		/// dividers. Step labels go below the scale at labelOffsetY, and the border is drawn last
		/// around everything placed.
		/// </summary>
		private void RenderHorizontalSurfaceScale(int x, int y, int labelOffsetY, object series, double valueIntervalDivider, ColorRD color, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt offset, List<ChartLabel> labels, List<Text> texts)
		{
			LegendBoxSurfaces ulegendSurfaces = GetLegendBoxSurfaces(legendBox);
			float fltValueIntervalDivider = (float)valueIntervalDivider;
			float iScaleBorderwidth = ulegendSurfaces.m_iScaleBorderWidth;
			float iScaleSizeDim1 = ulegendSurfaces.m_iScaleSizeDim1;
			float iScaleSizeDim2 = ulegendSurfaces.m_iScaleSizeDim2;
			float iOffsetX = offset.X + iScaleBorderwidth;
			float iOffsetY = offset.Y + iScaleBorderwidth; 
			ColorRD colorLabelShadow = legendBox.m_colorLabelShadow;
			LabelStyle ls = legendBox.m_styleLabelText; 
			SizeDoubleXY szGridSize = ulegendSurfaces.m_sizeGrid;
			float iStartX = x + iOffsetX;
			float iStartY = y + iOffsetY;
			// The divider width between segments is used only when the series shows contour lines;
			// a contour type of None sets it to zero, so the segments touch.
			if (series is WaterfallSeries3D)
			{
				fltValueIntervalDivider =
					(float)(((WaterfallSeries3D)series).m_contourLineStyle == ContourLineType3D.None
						? 0
						: valueIntervalDivider);
			}
			else if (series is SurfaceGridSeries3D)
			{
				fltValueIntervalDivider =
					(float)(((SurfaceGridSeries3D)series).m_contourLineType == ContourLineType3D.None
						? 0
						: valueIntervalDivider);
			}
			else if (series is SurfaceMeshSeries3D)
			{
				fltValueIntervalDivider =
					(float)(((SurfaceMeshSeries3D)series).m_contourLineType == ContourLineType3D.None
						? 0
						: valueIntervalDivider);
			}
			else if (series is IntensitySeriesBase)
			{
				fltValueIntervalDivider =
					(float)(((IntensitySeriesBase)series).m_contourLineType == IntensitySeriesContourLineType.None
						? 0
						: valueIntervalDivider);
			}

			// Rounds the divider to whole pixels (for example 2.6 becomes 3), so the integer
			// segment positions below stay aligned.
			fltValueIntervalDivider = (int)(fltValueIntervalDivider + 0.5f);

			// Re-resolves the palette when its cached color or value lists are missing or differ
			// in size from the step list, so the indexing below matches the current steps.
			int iSteps = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
			if (palette.m_listStepsColorResolved == null || palette.m_listStepsColorResolved.Count != iSteps ||
			    palette.m_listStepsValueResolved == null || palette.m_listStepsValueResolved.Count != iSteps)
			{
				palette.ResolveSteps();
			}

			List<PaletteStep> paletteSteps = palette.m_listStepsValueResolved;

			int iStepsValueResolved = paletteSteps.Count;
			// With no resolved steps there is nothing to draw, and the label logic below, which
			// reads the last step, would fail.
			if (iStepsValueResolved < 1)
			{
				return;
			}

			double Upal = 1;
			double dScaleLength = ulegendSurfaces.m_iScaleSizeDim1;
			double Uval = 1;

			// When the palette has no own steps, Upal and Uval stay 1, so the first segment takes
			// the whole scale length.
			if (palette.m_listSteps != null && palette.m_listSteps.Count > 0)
			{
				// Upal is the full value range (last step maximum minus palette minimum); each
				// segment gets the fraction of dScaleLength that its value span forms of Upal.
				Upal = paletteSteps[iStepsValueResolved - 1].m_dMaxValue - palette.m_dMinValue;
				// Space for one divider per step is reserved up front; if that leaves no length,
				// the method returns before drawing.
				dScaleLength -= iStepsValueResolved * fltValueIntervalDivider;
				Uval = Math.Abs(paletteSteps[0].m_dMaxValue - palette.m_dMinValue);
			}

			string sSurfaceLabel = "";
			RectangleRD rectangleBB = RectangleRD.Empty;
			if (dScaleLength <= 0) return;

			// The first segment takes the integer part of its exact width; the fraction stays in
			// zpal and is carried into later segments.
			double zpal = dScaleLength * Uval / Upal;
			float iRectSizeX = (int)zpal;
			zpal -= iRectSizeX;
			float rectSizeY = iScaleSizeDim2;
			RectangleRD rectSampleDim1 = new RectangleRD(iStartX, iStartY, iRectSizeX, rectSizeY);
			Fill fillSamples = CreatePaletteStepFill(fillStyle, palette, paletteSteps, color, 0, true, false);

			float fltGridWidth = (float)szGridSize.Width;
			float fltGridHeight = (float)szGridSize.Height;

			// Only the part of the segment inside the legend box is filled, and the wireframe
			// sample is drawn with the render clip narrowed to that part and then restored.
			RectangleRD rectTest = rectSampleDim1;
			if (ClipToLegendBox(legendBox, ref rectTest, false))
			{
				FillLegendScaleRectangle(fillStyle, rectSampleDim1, fillSamples, rectTest);
				RectangleRD rdClip = m_rd.GetClipBounds();
				m_rd.SetClipBounds(rectTest);
				DrawHorizontalScaleWireframe(series, iStartX, iStartY, fltGridWidth, fltGridHeight, iRectSizeX, rectSizeY, paletteSteps, 0);
				m_rd.SetClipBounds(rdClip);
			}

			// Divider after the first segment, filled solid in the contour line color of step 0;
			// fillSamples is reused here because it is replaced for the next segment.
			if (fltValueIntervalDivider > 0)
			{
				rectSampleDim1 = new RectangleRD((float)(int)(iStartX + iRectSizeX), (float)(int)iStartY,
					fltValueIntervalDivider, rectSizeY);
				fillSamples.m_color = GetContourLineColor(series, paletteSteps, 0);
				fillSamples.m_enumGradientFillType = GradientFill.Solid;
				fillSamples.m_enumStyle = RectFillStyle.ColorOnly;
				RectangleRD rectTest1 = new RectangleRD(rectSampleDim1.X, rectSampleDim1.Y, rectSampleDim1.Width,
					rectSampleDim1.Height);
				if (ClipToLegendBox(legendBox, ref rectTest1, false))
				{
					FillRectangle(rectSampleDim1, fillSamples, true, rectTest1);
				}
			}

			// Labels sit below the scale by its height plus twice the border width, so they clear
			// the bottom border line.
			int iOffsetYValues = ulegendSurfaces.m_iScaleBorderWidth * 2;
			// Index -1 requests the label placed at the very start of the scale; it is drawn only
			// when the palette's show-min-value flag is set.
			sSurfaceLabel = Utils.GetPaletteStepLabel(series, palette, -1);
			float fltValueLabelX = 0;
			float fltValueLabelY = 0;
			if (!string.IsNullOrEmpty(sSurfaceLabel))
			{
				rectangleBB = oapfv.Invoke(sSurfaceLabel, ls);
				// The label is centered horizontally on the left edge of the scale.
				fltValueLabelX = x + iOffsetX - rectangleBB.Width / 2;
				fltValueLabelY = y + offset.Y + labelOffsetY + iScaleSizeDim2 + iOffsetYValues;
				rectangleBB.Location = new PointFloat((int)fltValueLabelX, (int)fltValueLabelY);
				if (palette.m_bShowMinValueLegendLabel)
				{
					labels.Add(new ChartLabel(sSurfaceLabel, rectangleBB, false));
					// Each Text is added right after its ChartLabel and gets that label's
					// rectangle by reference, which keeps the two lists paired entry by entry.
					texts.Add(new Text(ulegendSurfaces, null, sSurfaceLabel,
						new PointFloat(fltValueLabelX, fltValueLabelY),
						ls, colorLabelShadow, LegendBox.LabelPosition.Inside, LegendBox.LabelPosition.Inside, 0,
						ref labels[labels.Count - 1].pfRectangle));
				}
			}

			// Moves the pen past the first segment and its divider; iOffsetX is relative to x from
			// here on.
			iOffsetX += iRectSizeX + fltValueIntervalDivider;

			// Each later segment's width comes from the value span between the previous step
			// maximum and this one.
			for (int i = 1; i < iStepsValueResolved; i++)
			{
				Uval = paletteSteps[i].m_dMaxValue - paletteSteps[i - 1].m_dMaxValue;
				double z = Uval * dScaleLength / Upal;
				iRectSizeX = (int)z;
				z -= iRectSizeX;
				// Fraction carry: with dScaleLength 10, Upal 4 and four spans of 1, each exact
				// width is 2.5. The widths come out as 2, 3, 2, 3, because zpal reaches 1 every
				// second step. The total then matches the scale length with no gaps.
				zpal += z;
				if (1 <= zpal)
				{
					iRectSizeX += 1;
					zpal -= 1;
				}

				rectSampleDim1 = new RectangleRD(x + iOffsetX, y + iOffsetY, iRectSizeX, rectSizeY);
				// The previous step's fill is disposed before a new fill for step i is created;
				// the last fill is disposed at the end of the method.
				if (fillSamples != null)
				{
					fillSamples.Dispose();
				}

				fillSamples = CreatePaletteStepFill(fillStyle, palette, paletteSteps, color, i, true, false);

				rectTest = rectSampleDim1;
				if (ClipToLegendBox(legendBox, ref rectTest, false))
				{
					FillLegendScaleRectangle(fillStyle, rectSampleDim1, fillSamples, rectTest);
					RectangleRD rdClip = m_rd.GetClipBounds();
					m_rd.SetClipBounds(rectTest);
					DrawHorizontalScaleWireframe(series, x + iOffsetX, y + iOffsetY, fltGridWidth, fltGridHeight, iRectSizeX
						, rectSizeY, paletteSteps, i);
					m_rd.SetClipBounds(rdClip);
				}

				// The label for the boundary between step i-1 and step i is centered on the left
				// edge of segment i.
				sSurfaceLabel = Utils.GetPaletteStepLabel(series, palette, i - 1);
				rectangleBB = oapfv.Invoke(sSurfaceLabel, ls);
				fltValueLabelX = x + iOffsetX - rectangleBB.Width / 2;
				fltValueLabelY = y + offset.Y + labelOffsetY + iScaleSizeDim2 + iOffsetYValues;
				rectangleBB.Location = new PointFloat((int)fltValueLabelX, (int)fltValueLabelY);

				// Inner boundary labels are added only when they touch no label already collected
				// and step i-1 allows a legend label.
				if (i < iStepsValueResolved - 1 && !OverlapsAnyLabel(labels, rectangleBB))
				{
					if (paletteSteps[i - 1].m_bShowLegendLabel)
					{
						labels.Add(new ChartLabel(sSurfaceLabel, rectangleBB, false));
						texts.Add(new Text(ulegendSurfaces, null, sSurfaceLabel,
							new PointFloat(fltValueLabelX, fltValueLabelY), ls, colorLabelShadow,
							LegendBox.LabelPosition.Inside, LegendBox.LabelPosition.Inside, 0,
							ref labels[labels.Count - 1].pfRectangle));
					}
				}
				else if (i == iStepsValueResolved - 1)
				{
					// On the final segment the end-of-scale label is measured and placed one
					// segment width plus one divider to the right. The last inner boundary label
					// is then kept only if it also clears that end label.
					string sLast = Utils.GetPaletteStepLabel(series, palette, iStepsValueResolved - 1);
					RectangleRD rectLast = oapfv.Invoke(sLast, ls);
					rectLast.Location = new PointFloat((int)(fltValueLabelX + iRectSizeX + fltValueIntervalDivider),
						(int)fltValueLabelY);

					if (paletteSteps[i - 1].m_bShowLegendLabel && !OverlapsAnyLabel(labels, rectangleBB))
					{
						if (!OverlapsAnyLabel(new List<ChartLabel>() { new ChartLabel(sSurfaceLabel, rectangleBB, false) },
							    rectLast))
						{
							labels.Add(new ChartLabel(sSurfaceLabel, rectangleBB, false));
							texts.Add(new Text(ulegendSurfaces, null, sSurfaceLabel,
								new PointFloat(fltValueLabelX, fltValueLabelY), ls, colorLabelShadow,
								LegendBox.LabelPosition.Inside, LegendBox.LabelPosition.Inside, 0,
								ref labels[labels.Count - 1].pfRectangle));
						}
					}
				}

				// Dividers after inner segments are drawn here; the divider after the last segment
				// is drawn once the loop ends.
				if (fltValueIntervalDivider > 0 && i < iStepsValueResolved - 1)
				{
					rectSampleDim1 = new RectangleRD((float)(int)(x + iOffsetX + iRectSizeX), (float)(int)(y + iOffsetY),
						fltValueIntervalDivider, rectSizeY);
					fillSamples.m_color = GetContourLineColor(series, paletteSteps, i);
					fillSamples.m_enumStyle = RectFillStyle.ColorOnly;
					fillSamples.m_enumGradientFillType = GradientFill.Solid;
					RectangleRD rectTest1 = new RectangleRD(rectSampleDim1.X, rectSampleDim1.Y, rectSampleDim1.Width,
						rectSampleDim1.Height);
					if (ClipToLegendBox(legendBox, ref rectTest1, false))
					{
						FillRectangle(rectSampleDim1, fillSamples, true, rectTest1);
					}
				}

				iOffsetX += iRectSizeX + fltValueIntervalDivider;
			}

			if (fltValueIntervalDivider > 0 && 0 < iStepsValueResolved)
			{
				// iOffsetX already includes the trailing divider, so stepping back by one divider
				// width places it directly after the last segment.
				rectSampleDim1 = new RectangleRD((float)(int)(x + iOffsetX - fltValueIntervalDivider),
					(float)(int)(y + iOffsetY), fltValueIntervalDivider, rectSizeY);
				fillSamples.m_color = GetContourLineColor(series, paletteSteps, iStepsValueResolved - 1);
				fillSamples.m_enumStyle = RectFillStyle.ColorOnly;
				fillSamples.m_enumGradientFillType = GradientFill.Solid;
				RectangleRD rectTest1 = new RectangleRD(rectSampleDim1.X, rectSampleDim1.Y, rectSampleDim1.Width
					, rectSampleDim1.Height);
				if (ClipToLegendBox(legendBox, ref rectTest1, false))
				{
					FillRectangle(rectSampleDim1, fillSamples, true, rectTest1);
				}
			}

			// The end-of-scale label is centered on the scale's right end. Its ChartLabel starts
			// with an empty rectangle, and its bounding box is shifted to the drawn position for
			// the overlap test.
			if (paletteSteps[iStepsValueResolved - 1].m_bShowLegendLabel)
			{
				sSurfaceLabel = Utils.GetPaletteStepLabel(series, palette, iStepsValueResolved - 1);
				rectangleBB = oapfv.Invoke(sSurfaceLabel, ls);
				labels.Add(new ChartLabel(sSurfaceLabel, RectangleRD.Empty, false));
				int offsetX = (int)(x + iOffsetX - rectangleBB.Width / 2);
				int offsetY = (int)(y + offset.Y + labelOffsetY + iScaleSizeDim2 + iOffsetYValues);
				texts.Add(new Text(ulegendSurfaces, null, sSurfaceLabel, new PointFloat(offsetX, offsetY),
					ls, colorLabelShadow, LegendBox.LabelPosition.Inside, LegendBox.LabelPosition.Inside, 0,
					ref labels[labels.Count - 1].pfRectangle));
				RectangleRD tmpRectBB = rectangleBB;
				tmpRectBB.X += offsetX;
				tmpRectBB.Y += offsetY;
				// Walks backward through the earlier texts and removes those that collide with the
				// end label, stopping at the first that does not. If the collisions reach the
				// first text, the entry at index 1 is removed instead; by then that is the end
				// label itself, so the first label survives. Both lists are trimmed at the same
				// index, which relies on them staying index-aligned.
				for (int i = texts.Count - 2; i >= 0; i--)
				{
					RectangleRD bb = texts[i].BoundingBox;
					if (!tmpRectBB.IntersectsWith(bb))
					{
						break;
					}
					else if (i == 0)
					{
						texts.RemoveAt(i + 1);
						labels.RemoveAt(i + 1);
					}
					else
					{
						texts.RemoveAt(i);
						labels.RemoveAt(i);
					}
				}
			}

			//Surface border.
			float fBorderOffsetX1 = iStartX - iScaleBorderwidth / 2f;
			float fBorderOffsetY1 = iStartY - iScaleBorderwidth / 2f;
			float fBorderOffsetX2 = x + iOffsetX + iScaleBorderwidth / 2f;
			float fBorderOffsetY2 = iStartY + iScaleSizeDim2 + iScaleBorderwidth / 2f;
			// Clip test covers the configured scale size plus one border width on every side.
			rectTest = new RectangleRD(iStartX - iScaleBorderwidth, iStartY - iScaleBorderwidth,
				iScaleSizeDim1 + iScaleBorderwidth * 2f, iScaleSizeDim2 + iScaleBorderwidth * 2f);
			if (ClipToLegendBox(legendBox, ref rectTest, false))
			{
				RectangleRD rdClip = m_rd.GetClipBounds();
				// The stroke runs half a border width outside the scale edges, and the top and
				// bottom runs reach half a width past the sides so the corners are filled
				// squarely.
				GraphicsPath graphicsPath = m_rd.CreatePolylinePath(
					new PointFloat[]
					{
						new PointFloat(fBorderOffsetX1 - iScaleBorderwidth / 2f, fBorderOffsetY1),
						new PointFloat(fBorderOffsetX2 + iScaleBorderwidth / 2f, fBorderOffsetY1),
						new PointFloat(fBorderOffsetX2, fBorderOffsetY1),
						new PointFloat(fBorderOffsetX2, fBorderOffsetY2),
						new PointFloat(fBorderOffsetX1 - iScaleBorderwidth / 2f, fBorderOffsetY2),
						new PointFloat(fBorderOffsetX2 + iScaleBorderwidth / 2f, fBorderOffsetY2),
						new PointFloat(fBorderOffsetX1, fBorderOffsetY2),
						new PointFloat(fBorderOffsetX1, fBorderOffsetY1)
					}
					, true
					, iScaleBorderwidth
					, ChartLineType.Solid
					, 1
					, LineShape.Straight
					, ulegendSurfaces.m_colorBorder.ToRenderColor()
					, LineAntialiasing.Normal
					, true
					, false);
				m_rd.SetClipBounds(rectTest);
				m_rd.DrawPath(graphicsPath);
				GraphicsPath.Release(graphicsPath);
				m_rd.SetClipBounds(rdClip);
			}

			// Releases the fill of the last step drawn.
			if (fillSamples != null) fillSamples.Dispose();
		}
		
		/// <summary>
		/// Draws the wireframe sample for one horizontal scale segment, using the series' own
		/// wireframe line style and type. Series types not listed, or a wireframe type of None,
		/// draw nothing. The caller sets the render clip.
		/// </summary>
		private void DrawHorizontalScaleWireframe(object series, float x, float y, float gridWidth, float gridHeight,
			float width, float height, List<PaletteStep> paletteSteps, int stepIndex)
		{
			List<GraphicsPath> gps = null;
			if (series is SurfaceGridSeries3D)
			{
				SurfaceGridSeries3D surfaceGrid = series as SurfaceGridSeries3D;
				if (surfaceGrid.m_wireframeType != SurfaceWireframeType3D.None)
				{
					gps = CreateHorizontalWireframePaths(x, y, width, height, gridWidth, gridHeight, surfaceGrid.m_lineStyleWireframe,
						surfaceGrid.m_wireframeType, paletteSteps, stepIndex
						, surfaceGrid.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if (series is SurfaceMeshSeries3D)
			{
				SurfaceMeshSeries3D surfaceMesh = series as SurfaceMeshSeries3D;
				if (surfaceMesh.m_wireframeType != SurfaceWireframeType3D.None)
				{
					gps = CreateHorizontalWireframePaths(x, y, width, height, gridWidth, gridHeight, surfaceMesh.m_lineStyleWireframe,
						surfaceMesh.m_wireframeType, paletteSteps, stepIndex, surfaceMesh.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if (series is WaterfallSeries3D)
			{
				WaterfallSeries3D waterfall = series as WaterfallSeries3D;
				if (waterfall.m_wireframeStyle != WaterfallWireframeType.None)
				{
					gps = CreateHorizontalWaterfallWireframePaths(x, y, width, height, gridWidth, gridHeight, waterfall.m_lineStyleWireframe,
						waterfall.m_wireframeStyle, paletteSteps, stepIndex
						, waterfall.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if (series is IntensitySeriesBase)
			{
				IntensitySeriesBase intensity = series as IntensitySeriesBase;
				if (intensity.m_wireframeType != IntensitySeriesWireframeType.None)
				{
					// Intensity series use their own wireframe enum, converted to the surface enum
					// so the shared path builder can be used.
					gps = CreateHorizontalWireframePaths(x, y, width, height, gridWidth, gridHeight, intensity.m_lineStyleWireframe
						, WireframeTypeConverter.ToSurfaceWireframeType(intensity.m_wireframeType), paletteSteps, stepIndex
						, intensity.m_palette.m_type == PaletteType.Gradient);
				}
			}

			// The segment's paths are merged into one path, drawn in one call and then released.
			if (gps != null)
			{
				GraphicsPath gpath = m_rd.MergePaths(gps, false, true);
				m_rd.DrawPath(gpath);
				GraphicsPath.Release(gpath);
			}
		}

		/// <summary>
		/// Linear scan over the collected label rectangles; an empty list never overlaps.
		/// </summary>
		private bool OverlapsAnyLabel(List<ChartLabel> labels, RectangleRD bounds)
		{
			foreach (ChartLabel labelData in labels)
			{
				if (labelData.pfRectangle.IntersectsWith(bounds))
				{
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Vertical counterpart of DrawHorizontalScaleWireframe; inverted is passed through to the
		/// path builders and the caller sets the clip.
		/// </summary>
		private void DrawVerticalScaleWireframe(object series, float x, float y, float gridWidth, float gridHeight, float width,
			float height, List<PaletteStep> paletteSteps, int stepIndex, bool inverted)
		{
			List<GraphicsPath> gps = null;
			if (series is SurfaceGridSeries3D)
			{
				SurfaceGridSeries3D surfaceGrid = series as SurfaceGridSeries3D;
				if (surfaceGrid.m_wireframeType != SurfaceWireframeType3D.None)
				{
					gps = CreateVerticalWireframePaths(x, y, width, height, surfaceGrid.m_lineStyleWireframe, surfaceGrid.m_wireframeType,
						paletteSteps, stepIndex, gridWidth, gridHeight
						, surfaceGrid.m_palette.m_type == PaletteType.Gradient, inverted);
				}
			}
			else if (series is SurfaceMeshSeries3D)
			{
				SurfaceMeshSeries3D surfaceMesh = series as SurfaceMeshSeries3D;
				if (surfaceMesh.m_wireframeType != SurfaceWireframeType3D.None)
				{
					gps = CreateVerticalWireframePaths(x, y, width, height, surfaceMesh.m_lineStyleWireframe, surfaceMesh.m_wireframeType,
						paletteSteps, stepIndex, gridWidth, gridHeight
						, surfaceMesh.m_palette.m_type == PaletteType.Gradient, inverted);
				}
			}
			else if (series is WaterfallSeries3D)
			{
				WaterfallSeries3D waterfall = series as WaterfallSeries3D;
				if (waterfall.m_wireframeStyle != WaterfallWireframeType.None)
				{
					gps = CreateVerticalWaterfallWireframePaths(x, y, width, height, gridWidth, gridHeight, waterfall.m_lineStyleWireframe,
						waterfall.m_wireframeStyle, paletteSteps, stepIndex
						, gridWidth, gridHeight, waterfall.m_palette.m_type == PaletteType.Gradient, inverted);
				}
			}
			else if (series is IntensitySeriesBase)
			{
				IntensitySeriesBase intensity = series as IntensitySeriesBase;
				if (intensity.m_wireframeType != IntensitySeriesWireframeType.None)
				{
					gps = CreateVerticalWireframePaths(x, y, width, height, intensity.m_lineStyleWireframe,
						WireframeTypeConverter.ToSurfaceWireframeType(intensity.m_wireframeType), paletteSteps, stepIndex, gridWidth, gridHeight
						, intensity.m_palette.m_type == PaletteType.Gradient, inverted);
				}
			}

			if (gps != null)
			{
				GraphicsPath gpath = m_rd.MergePaths(gps, false, true);
				m_rd.DrawPath(gpath);
				GraphicsPath.Release(gpath);
			}
		}
		
		/// <summary>
		/// Draws a series' legend checkbox, checked when the series is visible, and records where
		/// it landed. Nothing happens when checkboxes are turned off.
		/// </summary>
		private void RenderLegendCheckBox(object series, int x, int y, int height, LegendBoxBase legendBox)
		{
			if (legendBox.m_bShowCheckboxes)
			{
				bool bVisible = false;

				int iOffsetX = x;
				int iOffsetY = y;

				RectangleRD bounds =
					new RectangleRD(iOffsetX, iOffsetY, legendBox.m_iCheckBoxSize, legendBox.m_iCheckBoxSize);
				if (ClipToLegendBox(legendBox, ref bounds, false))
				{
					// The visible part of the box, truncated to whole pixels, is stored on the
					// series' checkbox attributes; the intensity layer has no such attributes and
					// always shows as checked.
					if (series is SeriesBase3D)
					{
						bVisible = (series as SeriesBase3D).m_bVisible;
						(series as SeriesBase3D).m_defaultPointMarkerLegendCheckBoxAttributes.m_rect =
							new RectangleRD((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
					}
					else if (series is SeriesBaseXY)
					{
						bVisible = (series as SeriesBaseXY).m_bVisible;
						(series as SeriesBaseXY).m_defaultPointMarkerLegendCheckBoxAttributes.m_rect =
							new RectangleRD((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
					}
					else if (series is PointLineSeriesPolar)
					{
						bVisible = (series as PointLineSeriesPolar).m_bVisible;
						(series as PointLineSeriesPolar).m_defaultPointMarkerLegendCheckBoxAttributes.m_rect =
							new RectangleRD((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
					}
					else if (series is PersistentSeriesRenderingIntensityLayer)
					{
						bVisible = true;
					}

					RectangleRD rectRemove = m_rd.GetClipBounds();
					// The checkbox is drawn at full size at its unclipped position, with the
					// render clip limited to the visible part, so a box cut by the legend edge is
					// drawn partly.
					m_rd.SetClipBounds(bounds);
					m_rd.DrawCheckBox(iOffsetX, iOffsetY, legendBox.m_iCheckBoxSize, legendBox.m_styleMarker, bVisible,
						legendBox.m_colorMarkerBack, legendBox.m_colorMarkerBorder);
					m_rd.SetClipBounds(rectRemove);
				}
				else
				{
					// When the box falls fully outside the legend, the stored rectangle is
					// cleared, so no earlier position remains recorded.
					if (series is SeriesBase3D)
					{
						(series as SeriesBase3D).m_defaultPointMarkerLegendCheckBoxAttributes.m_rect =
							RectangleRD.Empty;
					}
					else if (series is SeriesBaseXY)
					{
						(series as SeriesBaseXY).m_defaultPointMarkerLegendCheckBoxAttributes.m_rect =
							RectangleRD.Empty;
					}
					else if (series is PointLineSeriesPolar)
					{
						(series as PointLineSeriesPolar).m_defaultPointMarkerLegendCheckBoxAttributes.m_rect =
							RectangleRD.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Places the text of labels[labelIndex] in a grid cell of the legend, shifted by the
		/// scroll offsets, and shortens it when the legend box cuts it off.
		/// </summary>
		private void AddLegendGridLabel(LegendBoxBase legendBox, int x, int y, int column, int row, int columnWidth,
			int rowHeight, int scrollX, int scrollY, int margin, LabelStyle labelStyle, ColorRD color, List<ChartLabel> labels,
			int labelIndex, out  bool truncated, List<Text> texts)
		{
			truncated = false;
			// Labels with null or empty text add no Text.
			if (labels[labelIndex].pfLabelText == null)
			{
				return;
			}

			String sLabel = labels[labelIndex].pfLabelText ?? "";
			if (String.IsNullOrEmpty(sLabel)) return;

			// Cell origin example: x 10, margin 4, column 2, columnWidth 80 and scrollX 30 give 10
			// + 4 + 160 - 30 = 144.
			int iTextX = x + margin + column * columnWidth - scrollX;
			int iTextY = y + margin + row * rowHeight - scrollY;

			RectangleRD bounds = oapfv.Invoke(sLabel, labelStyle);
			RectangleRD boundsTest = new RectangleRD(iTextX, iTextY, bounds.Width, bounds.Height);

			if (ClipToLegendBox(legendBox, ref boundsTest, false))
			{
				// A narrower clipped width means the right side is cut, so the text is shortened
				// to the width that still fits.
				if (boundsTest.Width < bounds.Width)
				{
					TruncateLabelToFit(ref sLabel, labelStyle, oapfv, ref boundsTest, iTextX);
				}

				// A label clipped away completely gets no Text.
				texts.Add(new Text(legendBox, null, sLabel, new PointFloat(iTextX, iTextY), labelStyle
					, color, LegendBox.LabelPosition.Inside, LegendBox.LabelPosition.Inside, 0, ref labels[labelIndex].pfRectangle));
			}
		}

		/// <summary>
		/// Builds the wireframe sample paths for a vertical scale segment. The builders receive y -
		/// height as their origin; the dot variants are given the width less half a grid cell.
		/// </summary>
		private List<GraphicsPath> CreateVerticalWireframePaths(float x, float y, float width, float height, LineStyle lineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> paletteSteps, int stepIndex, float gridWidth, float gridHeight, bool gradient, bool inverted)
		{
			// Works on a copy of the series line style with antialiasing forced to Normal, so the
			// series' own style is not changed. The copy is disposed once the paths are built.
			LineStyle wfLineStyle = new LineStyle(null);
			wfLineStyle.m_color = lineStyle.m_color;
			wfLineStyle.m_enumPattern = lineStyle.m_enumPattern;
			wfLineStyle.m_enumAntialiasing = LineAntialiasing.Normal;
			wfLineStyle.m_dWidth = lineStyle.m_dWidth;
			// For PalettedByY the line takes the color of its own palette step; the index check
			// guards against a step index beyond the list.
			if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < paletteSteps.Count)
			{
				wfLineStyle.m_color = paletteSteps[stepIndex].m_color;
			}

			List<GraphicsPath> gps = null;
			switch (wireframeType)
			{
				case SurfaceWireframeType3D.Dots:
					// Plain dots ignore the gradient flag; the palette-colored dot types pass it
					// on.
					gps = CreateDotPaths(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType,
						wfLineStyle.m_color, paletteSteps, stepIndex, false, inverted);
					break;
				case SurfaceWireframeType3D.DotsPalettedByY:
				case SurfaceWireframeType3D.DotsPalettedByValue:
					gps = CreateDotPaths(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType,
						wfLineStyle.m_color, paletteSteps, stepIndex, gradient, inverted);
					break;
				case SurfaceWireframeType3D.DotsSourcePointColored:
					gps = CreateSourceColoredDotPaths(false, x, y - height, width - gridWidth / 2f, height, gridWidth, gridHeight);
					break;
				case SurfaceWireframeType3D.Wireframe:
				case SurfaceWireframeType3D.WireframePalettedByY:
				case SurfaceWireframeType3D.WireframePalettedByValue:
					gps = CreateVerticalWireframeLinePaths(x, y, width, height, gridWidth, gridHeight, wireframeType, paletteSteps, stepIndex, wfLineStyle, gradient, inverted);
					break;
				case SurfaceWireframeType3D.WireframeSourcePointColored:
					gps = CreateVerticalSourceColoredWireframePaths(x, y, width, height, gridWidth, gridHeight, wireframeType, wfLineStyle);
					break;
				// None returns null, which the caller treats as nothing to draw.
				case SurfaceWireframeType3D.None:
					break;
			}

			wfLineStyle.Dispose();

			return gps;
		}

		/// <summary>
		/// Waterfall variant of the vertical builder: its wireframe types are mapped to the
		/// matching surface types so the same line builders can be used. Any type without a case
		/// returns null.
		/// </summary>
		private List<GraphicsPath> CreateVerticalWaterfallWireframePaths(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle lineStyle, WaterfallWireframeType wireframeType, List<PaletteStep> paletteSteps, int stepIndex, float gridWidthAlt, float gridHeightAlt, bool gradient, bool inverted)
		{
			LineStyle wfLineStyle = new LineStyle(null);
			wfLineStyle.m_color = lineStyle.m_color;
			wfLineStyle.m_enumPattern = lineStyle.m_enumPattern;
			wfLineStyle.m_enumAntialiasing = LineAntialiasing.Normal;
			wfLineStyle.m_dWidth = lineStyle.m_dWidth;
			if (wireframeType == WaterfallWireframeType.WireframePalettedByY && stepIndex < paletteSteps.Count)
			{
				wfLineStyle.m_color = paletteSteps[stepIndex].m_color;
			}

			List<GraphicsPath> gps = null;
			switch (wireframeType)
			{
				case WaterfallWireframeType.Wireframe:
					gps = CreateVerticalWireframeLinePaths(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, paletteSteps,
						stepIndex, wfLineStyle, gradient, inverted);
					break;
				case WaterfallWireframeType.WireframePalettedByY:
					gps = CreateVerticalWireframeLinePaths(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY,
						paletteSteps, stepIndex, wfLineStyle, gradient, inverted);
					break;
				case WaterfallWireframeType.WireframeSourcePointColored:
					gps = CreateVerticalSourceColoredWireframePaths(x, y, width, height, gridWidth, gridHeight,
						SurfaceWireframeType3D.WireframeSourcePointColored, wfLineStyle);
					break;
			}

			wfLineStyle.Dispose();

			return gps;
		}

		/// <summary>
		/// Horizontal counterpart of CreateVerticalWireframePaths. It uses y directly as the
		/// origin, gives the dot variants the height less half a grid cell, and never passes
		/// inverted.
		/// </summary>
		private List<GraphicsPath> CreateHorizontalWireframePaths(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle lineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> paletteSteps, int stepIndex, bool gradient)
		{
			LineStyle wfLineStyle = new LineStyle(null);
			wfLineStyle.m_color = lineStyle.m_color;
			wfLineStyle.m_enumPattern = lineStyle.m_enumPattern;
			wfLineStyle.m_enumAntialiasing = LineAntialiasing.Normal;
			wfLineStyle.m_dWidth = lineStyle.m_dWidth;

			// No PalettedByY recoloring happens here, so the copied style keeps the series line
			// color.
			List<GraphicsPath> gps = null;
			switch (wireframeType)
			{
				case SurfaceWireframeType3D.Dots:
					gps = CreateDotPaths(true, x, y, gridWidth, gridHeight, width, height - gridHeight / 2f, wireframeType,
						wfLineStyle.m_color, paletteSteps, stepIndex, false, false);
					break;
				case SurfaceWireframeType3D.DotsPalettedByY:
				case SurfaceWireframeType3D.DotsPalettedByValue:
					gps = CreateDotPaths(true, x, y, gridWidth, gridHeight, width, height - gridHeight / 2f, wireframeType,
						wfLineStyle.m_color, paletteSteps, stepIndex, gradient, false);
					break;
				case SurfaceWireframeType3D.DotsSourcePointColored:
					gps = CreateSourceColoredDotPaths(true, x, y, width, height, gridWidth, gridHeight);
					break;
				case SurfaceWireframeType3D.Wireframe:
				case SurfaceWireframeType3D.WireframePalettedByY:
				case SurfaceWireframeType3D.WireframePalettedByValue:
					gps = CreateHorizontalWireframeLinePaths(x, y, width, height, gridWidth, gridHeight, wireframeType, paletteSteps, stepIndex, wfLineStyle, gradient);
					break;
				case SurfaceWireframeType3D.WireframeSourcePointColored:
					gps = CreateHorizontalSourceColoredWireframePaths(x, y, width, height, gridWidth, gridHeight, wireframeType, wfLineStyle);
					break;
				case SurfaceWireframeType3D.None:
					break;
			}

			wfLineStyle.Dispose();

			return gps;
		}
	}
}
