/*
 * Draws the palette-scale and checkbox parts of a chart legend box for surface, mesh, waterfall
 * and intensity series. DrawPaletteLegendScale stacks the palette steps in a column and splits the
 * available height by value, by base-2 log of value, or equally. It carries rounding remainders
 * forward so the whole-pixel heights add up. Each step is filled, may be followed by a thin
 * separator, and gets a wireframe sample from DrawLegendScaleWireframe, which builds its lines
 * through one of two CreateLegendWireframe overloads and then CreateSpectrumWireframe,
 * CreatePaletteWireframe, mtvwq or mtvwr. Value labels are collected into the caller's labelRects
 * and labels lists, and a border frame is drawn last. Fills, separators, the frame and the
 * checkbox are each drawn only when mtvtb accepts their rectangle.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using Microsoft.Win32;
	using Newtonsoft.Json;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WPF.ChartingMVVM.DataManipulation;
	using ElvaRo.WPF.ChartingMVVM.DataManipulation.DataSources;
	using ElvaRo.WPF.ChartingMVVM.DataManipulation.DataSources.Database;
	using ElvaRo.WPF.ChartingMVVM.DataManipulation.DataSources.File;
	using ElvaRo.WPF.ChartingMVVM.PointDataStructures;
	using ElvaRo.WPF.ChartingMVVM.Series3D;
	using ElvaRo.WPF.ChartingMVVM.SeriesXY;
	using ElvaRo.WPF.ChartingMVVM.Views;
	using ElvaRo.WPF.ChartingMVVM.Axes3D;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewVolume;
	using ElvaRo.WPF.ChartingMVVM.Geometries;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.VisibleSeries;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewParallel;
	using System.Windows.Documents;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
	using ElvaRo.WPF.ChartingMVVM.Licensing;
	using System.Windows.Controls.Primitives;
	using System.Windows.Interop;

	public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Label text is not drawn here: each label adds one rectangle entry to labelRects and one
		/// object to labels, and that object gets a ref to the mtsnr field of the entry added just
		/// before it. offsetX and offsetY shift everything drawn, position is the scale's top-left,
		/// and topToBottom puts the minimum-value label at the top instead of the bottom.
		/// </summary>
		private void DrawPaletteLegendScale(int offsetX, int offsetY, int margin, object series, bool topToBottom, double separatorHeight, ColorRD baseColor, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt position, List<jjktx> labelRects, List<jjkoa> labels)
		{
			LegendBoxSurfaces legendBoxSurfaces = mtvdl(legendBox);
			ColorRD textColor = legendBox.mtxfv;
			jjkol valueFont = legendBox.m_fontValueText;
			int scaleBorderWidth = legendBoxSurfaces.m_iScaleBorderWidth;
			SizeDoubleXY gridSize = legendBoxSurfaces.m_sizeGrid;
			// scaleTop is the outer top of the scale; the coloured step area starts one border
			// width lower, at currentY.
			float scaleTop = (float)position.Y + (float)margin;
			float separator = (float)separatorHeight;
			float borderWidth = (float)scaleBorderWidth;
			float scaleWidth = (float)legendBoxSurfaces.m_iScaleSizeDim2;
			float scaleHeight = (float)legendBoxSurfaces.m_iScaleSizeDim1;
			float scaleLeft = (float)position.X + borderWidth;
			float currentY = scaleTop + borderWidth;
			// For these four series types the separatorHeight passed in is replaced by 1 pixel
			// when the series draws contour lines and by 0 otherwise. Any other series keeps
			// separatorHeight.
			switch (series)
			{
			case WaterfallSeries3D _:
				separator = (((WaterfallSeries3D)series).m_contourLineStyle != 0) ? 1 : 0;
				break;
			case SurfaceGridSeries3D _:
				separator = (((SurfaceGridSeries3D)series).m_contourLineType != SurfaceContourType.None) ? 1 : 0;
				break;
			case SurfaceMeshSeries3D _:
				separator = (((SurfaceMeshSeries3D)series).m_contourLineType == SurfaceContourType.None) ? 0 : 1;
				break;
			case SeriesXY.IntensitySeriesBase _:
				separator = (((SeriesXY.IntensitySeriesBase)series).m_contourLineType == SurfaceContourType.None) ? 0 : 1;
				break;
			}
			// Bottom-to-top layout starts at the bottom edge of the step area and moves currentY
			// upward before each step.
			if (!topToBottom)
			{
				currentY += scaleHeight;
			}
			float scaleX = (float)offsetX + scaleLeft;
			// palette.mtxeh is called when the count of mtxec differs from that of m_listSteps,
			// with a null m_listSteps counted as zero. This happens before the steps are read from
			// mtxed.
			if (palette.mtxec.Count != (palette.m_listSteps?.Count ?? 0))
			{
				palette.mtxeh();
			}
			List<PaletteStep> steps = palette.mtxed;
			int stepCount = steps.Count;
			// With no steps, nothing is drawn and no labels are added.
			if (stepCount < 1)
			{
				return;
			}
			double valueSpan = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
			// Height left for the steps after one separator is reserved between each pair of
			// steps. For example, scaleHeight 100 with 3 steps and separator 1 leaves 98. If the
			// separators use up all the height, the method returns before drawing anything.
			double availableHeight = scaleHeight - (stepCount - 1) * separator;
			string labelText = "";
			RectangleRD labelRect = RectangleRD.Empty;
			if (availableHeight <= 0.0)
			{
				return;
			}
			// valueSpan and stepSpan are reused by the loop below. Only step 0's share is computed
			// here, and step 0 runs from m_dMinValue to its own m_dMaxValue.
			bool logarithmic = palette.mtxei();
			double stepSpan = 1.0;
			double remainder = 0.0;
			switch (palette.m_LegendLabelShowMode)
			{
			// Log spacing applies only when palette.mtxei returns true; otherwise this mode falls
			// back to linear spacing. Base-2 logs are finite only for positive values, so the
			// minimum and the step maxima must be above zero here.
			case LegendLabelShowMode.ValueDependedLogarithmical:
				if (logarithmic)
				{
					valueSpan = Math.Log(steps[stepCount - 1].m_dMaxValue, 2.0) - Math.Log(palette.m_dMinValue, 2.0);
					stepSpan = Math.Abs(Math.Log(steps[0].m_dMaxValue, 2.0) - Math.Log(palette.m_dMinValue, 2.0));
					remainder = availableHeight * stepSpan / valueSpan;
					break;
				}
				valueSpan = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
				stepSpan = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
				remainder = availableHeight * stepSpan / valueSpan;
				break;
			// Every step gets the same share, for example 98 / 3 = 32.67 pixels.
			case LegendLabelShowMode.EquidistantAllocation:
				remainder = availableHeight / (double)stepCount;
				break;
			// Linear spacing by value. For example, minimum 0 and step maxima 10, 20 and 40 give
			// valueSpan 40 and a first step of 98 * 10 / 40 = 24.5 pixels.
			default:
				valueSpan = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
				stepSpan = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
				remainder = availableHeight * stepSpan / valueSpan;
				break;
			}
			// Heights are whole pixels, and the dropped fraction stays in remainder. In the
			// example, step 0 gets 24 with remainder 0.5. Step 1 computes 24.5, and its 0.5 raises
			// remainder to 1.0, so it gets 25. Step 2 gets 49, and 24 + 25 + 49 = 98.
			float stepHeight = (int)remainder;
			remainder -= (double)stepHeight;
			// In bottom-to-top layout currentY moves up first, so it is always the top of the step
			// rectangle.
			if (!topToBottom)
			{
				currentY -= stepHeight;
			}
			float bottom = (float)offsetY + currentY + stepHeight;
			float top = (float)offsetY + scaleTop;
			RectangleRD stepRect = new RectangleRD((int)scaleX, (int)(offsetY + currentY), (int)scaleWidth, (int)stepHeight);
			// One Fill object serves the whole scale. It is recoloured for separators, disposed
			// and recreated for each later step, and disposed at the end.
			Fill fill = mtvkv(fillStyle, palette, steps, baseColor, 0, false, topToBottom);
			float gridWidth = (float)gridSize.Width;
			float gridHeight = (float)gridSize.Height;
			RectangleRD clipRect = stepRect;
			// mtvtb decides whether the step is drawn and may narrow clipRect through ref, while
			// stepRect keeps the full step size for the fill. m_viewXY.mtxxn is set to the
			// narrowed area and keeps that value after the fill.
			if (mtvtb(legendBox, ref clipRect, true))
			{
				RectangleRD clipArea = (m_viewXY.mtxxn = new RectangleRD((int)clipRect.X, (int)clipRect.Y, (int)clipRect.Width, (int)clipRect.Height));
				mtvwh(fillStyle, stepRect, fill, clipArea);
				RectangleRD savedClip = mtuzw.mttdu();
				mtuzw.mttdv(clipRect);
				// The wireframe sample gets the step's bottom edge as y and a height one pixel
				// less than the step. It is drawn under the rectangle set with mttdv, and the
				// saved rectangle is restored afterwards.
				DrawLegendScaleWireframe(series, scaleX, offsetY + currentY + stepHeight, gridWidth, gridHeight, scaleWidth, stepHeight - 1f, steps, 0, topToBottom);
				mtuzw.mttdv(savedClip);
			}
			// Separator after step 0. Top-to-bottom moves currentY from the step's top to its
			// bottom, where the separator starts. Bottom-to-top moves currentY up by the separator
			// height, so it becomes the separator's top.
			if (0f < separator)
			{
				if (!topToBottom)
				{
					currentY -= separator;
				}
				else
				{
					currentY += stepHeight;
				}
				stepRect = new RectangleRD((int)scaleX, (int)(offsetY + currentY), (int)scaleWidth, (int)separator);
				// The shared Fill becomes a solid colour from mtveb for step 0. m_viewXY.mtxxn is
				// put back to its previous value after this draw.
				fill.mtsnw = mtveb(series, steps, 0);
				fill.m_enumGradientFillType = GradientFill.Solid;
				fill.m_enumStyle = RectFillStyle.ColorOnly;
				RectangleRD separatorClip = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
				if (mtvtb(legendBox, ref separatorClip, true))
				{
					RectangleRD previousArea = m_viewXY.mtxxn;
					m_viewXY.mtxxn = new RectangleRD((int)separatorClip.X, (int)separatorClip.Y, (int)separatorClip.Width, (int)separatorClip.Height);
					mtvvw(stepRect, fill, true);
					m_viewXY.mtxxn = previousArea;
				}
				if (topToBottom)
				{
					currentY += separator;
				}
			}
			else if (topToBottom)
			{
				currentY += stepHeight;
			}
			// Index -1 asks jjkvl.mtxjx for the minimum-value label. It sits at the bottom of the
			// scale, or at the top when topToBottom is set. Every label uses labelX, which lies
			// right of the scale by margin plus border width.
			labelText = jjkvl.mtxjx(series, palette, -1);
			labelRect = mtuvd.Invoke(labelText, valueFont);
			float labelX = scaleX + scaleWidth + (float)margin + borderWidth;
			float labelY = (float)offsetY + scaleTop + scaleHeight + borderWidth;
			if (topToBottom)
			{
				labelY = (float)offsetY + scaleTop + borderWidth;
			}
			labelRect.Location = new PointFloat((int)labelX, (int)labelY);
			// The minimum label depends only on m_bShowMinValueLegendLabel and skips the overlap
			// test that later labels go through.
			if (palette.m_bShowMinValueLegendLabel)
			{
				labelRects.Add(new jjktx(labelText, labelRect, false));
				labels.Add(new jjkoa(legendBoxSurfaces, null, labelText, new PointFloat(labelX, labelY), valueFont, textColor, jjkmq.mtrvx, jjkmq.mtsix, 0.0, ref labelRects[labelRects.Count - 1].mtsnr));
			}
			// Each remaining step i is sized like step 0, then filled and overlaid. A separator
			// follows unless it is the last step. The label handled in iteration i marks the
			// boundary between steps i - 1 and i, at value index i - 1.
			for (int i = 1; i < stepCount; i++)
			{
				double exactHeight;
				switch (palette.m_LegendLabelShowMode)
				{
				case LegendLabelShowMode.ValueDependedLogarithmical:
					if (logarithmic)
					{
						stepSpan = Math.Log(steps[i].m_dMaxValue, 2.0) - Math.Log(steps[i - 1].m_dMaxValue, 2.0);
						exactHeight = stepSpan * availableHeight / valueSpan;
						break;
					}
					stepSpan = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
					exactHeight = stepSpan * availableHeight / valueSpan;
					break;
				case LegendLabelShowMode.EquidistantAllocation:
					exactHeight = availableHeight / (double)stepCount;
					break;
				default:
					stepSpan = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
					exactHeight = stepSpan * availableHeight / valueSpan;
					break;
				}
				stepHeight = (int)exactHeight;
				exactHeight -= (double)stepHeight;
				remainder += exactHeight;
				// Once the dropped fractions add up to a whole pixel, this step takes that pixel.
				// This keeps the summed heights within one pixel of availableHeight.
				if (1.0 <= remainder)
				{
					stepHeight += 1f;
					remainder -= 1.0;
				}
				if (!topToBottom)
				{
					currentY -= stepHeight;
				}
				labelY = (float)offsetY + currentY;
				stepRect = new RectangleRD((int)scaleX, (int)labelY, (int)scaleWidth, (int)stepHeight);
				fill?.Dispose();
				fill = mtvkv(fillStyle, palette, steps, baseColor, i, false, topToBottom);
				RectangleRD stepClip = stepRect;
				if (mtvtb(legendBox, ref stepClip, true))
				{
					RectangleRD stepArea = (m_viewXY.mtxxn = new RectangleRD((int)stepClip.X, (int)stepClip.Y, (int)stepClip.Width, (int)stepClip.Height));
					mtvwh(fillStyle, stepRect, fill, stepArea);
					RectangleRD savedStepClip = mtuzw.mttdu();
					mtuzw.mttdv(stepClip);
					DrawLegendScaleWireframe(series, scaleX, labelY + stepHeight, gridWidth, gridHeight, scaleWidth, stepHeight - 1f, steps, i, topToBottom);
					mtuzw.mttdv(savedStepClip);
				}
				// After the fill, bottom-to-top moves currentY up to the top of the separator that
				// follows this step. Top-to-bottom moves it down to the step's bottom.
				if (!topToBottom)
				{
					currentY -= separator;
				}
				else
				{
					currentY += stepHeight;
				}
				labelY = (float)offsetY + currentY;
				// No separator is drawn after the last step, so the scale ends on a coloured step.
				if (0f < separator && i < stepCount - 1)
				{
					stepRect = new RectangleRD((int)scaleX, (int)labelY, (int)scaleWidth, (int)separator);
					fill.mtsnw = mtveb(series, steps, i);
					fill.m_enumStyle = RectFillStyle.ColorOnly;
					fill.m_enumGradientFillType = GradientFill.Solid;
					RectangleRD stepSeparatorClip = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
					if (mtvtb(legendBox, ref stepSeparatorClip, true))
					{
						RectangleRD previousStepArea = m_viewXY.mtxxn;
						m_viewXY.mtxxn = new RectangleRD((int)stepSeparatorClip.X, (int)stepSeparatorClip.Y, (int)stepSeparatorClip.Width, (int)stepSeparatorClip.Height);
						mtvvw(stepRect, fill, true);
						m_viewXY.mtxxn = previousStepArea;
					}
				}
				labelY = (float)offsetY + currentY;
				// In bottom-to-top layout, the offsets below take labelY from the separator's top,
				// down past that separator and step i, to the middle of the separator beneath step
				// i.
				labelText = jjkvl.mtxjx(series, palette, i - 1);
				labelRect = mtuvd.Invoke(labelText, valueFont);
				if (!topToBottom)
				{
					labelY += separator + stepHeight + separator / 2f;
				}
				else
				{
					labelY += (0f - stepHeight) + separator / 2f;
				}
				labelRect.Location = new PointFloat((int)labelX, (int)labelY);
				// A boundary label other than the last is kept only when mtsnm returns false for
				// it against every rectangle collected so far and the lower step's
				// m_bShowLegendLabel is set. Each accepted rectangle joins labelRects, so it is
				// part of the tests for later labels.
				if (i < stepCount - 1 && !mtsnm(labelRects, labelRect))
				{
					if (steps[i - 1].m_bShowLegendLabel)
					{
						labelRects.Add(new jjktx(labelText, labelRect, false));
						jjkoa label = new jjkoa(legendBoxSurfaces, null, labelText, new PointFloat(labelX, labelY), valueFont, textColor, jjkmq.mtrvx, jjkmq.mtsix, 0.0, ref labelRects[labelRects.Count - 1].mtsnr);
						label.mtsoa = mtuvd.Invoke(labelText, valueFont);
						labels.Add(label);
					}
				}
				else if (i == stepCount - 1)
				{
					// For the last boundary, the maximum-value label's rectangle is estimated at
					// offsetY + scaleTop + margin, shifted half its height down for top-to-bottom
					// and up otherwise. The boundary label is kept only if mtsnm passes it against
					// the collected rectangles and against that estimate. This test reads the last
					// step's m_bShowLegendLabel.
					string lastText = jjkvl.mtxjx(series, palette, stepCount - 1);
					RectangleRD lastRect = mtuvd.Invoke(lastText, valueFont);
					float lastY = (float)offsetY + scaleTop + (float)margin;
					if (topToBottom)
					{
						lastY += lastRect.Height / 2f;
					}
					else
					{
						lastY -= lastRect.Height / 2f;
					}
					lastRect.Location = new PointFloat((int)labelX, (int)lastY);
					if (steps[stepCount - 1].m_bShowLegendLabel && !mtsnm(labelRects, labelRect) && !mtsnm(new List<jjktx>(1) { new jjktx(labelText, labelRect, false) }, lastRect))
					{
						labelRects.Add(new jjktx(labelText, labelRect, false));
						jjkoa label = new jjkoa(legendBoxSurfaces, null, labelText, new PointFloat(labelX, labelY), valueFont, textColor, jjkmq.mtrvx, jjkmq.mtsix, 0.0, ref labelRects[labelRects.Count - 1].mtsnr);
						label.mtsoa = mtuvd.Invoke(labelText, valueFont);
						labels.Add(label);
					}
				}
				// Top-to-bottom adds the separator height after every step, including the last,
				// where no separator was drawn.
				if (topToBottom)
				{
					currentY += separator;
				}
			}
			// The frame's moving edge comes from the last stepRect built: its top for
			// bottom-to-top, and its bottom for top-to-bottom, where the maximum label is also
			// anchored.
			if (!topToBottom)
			{
				top = stepRect.Y;
				labelY = top;
			}
			else
			{
				top += borderWidth;
				bottom = stepRect.Y + stepRect.Height;
				labelY = bottom;
			}
			// The maximum-value label goes at the far end without an overlap test. Its labelRects
			// entry holds RectangleRD.Empty instead of the measured rectangle.
			if (steps[stepCount - 1].m_bShowLegendLabel)
			{
				labelText = jjkvl.mtxjx(series, palette, stepCount - 1);
				labelRect = mtuvd.Invoke(labelText, valueFont);
				labelRects.Add(new jjktx(labelText, RectangleRD.Empty, false));
				jjkoa label = new jjkoa(legendBoxSurfaces, null, labelText, new PointFloat(labelX, labelY), valueFont, textColor, jjkmq.mtrvx, jjkmq.mtsix, 0.0, ref labelRects[labelRects.Count - 1].mtsnr);
				label.mtsoa = mtuvd.Invoke(labelText, valueFont);
				labels.Add(label);
			}
			// The frame lines run on edges pushed out by half a border width. A stroke of width
			// borderWidth centred on them therefore covers the band just outside the steps.
			float frameTop = top - borderWidth / 2f;
			float frameLeft = scaleX - borderWidth / 2f;
			float frameRight = scaleX + scaleWidth + borderWidth / 2f;
			float frameBottom = bottom + borderWidth / 2f;
			RectangleRD frameClip = new RectangleRD(frameLeft, frameTop, frameRight - frameLeft + 1f, frameBottom - frameTop + 1f);
			if (mtvtb(legendBox, ref frameClip, true))
			{
				LineStyle lineStyle = new LineStyle((IChartNode)null);
				lineStyle.mtsnw = legendBoxSurfaces.mtxkp;
				lineStyle.m_dWidth = borderWidth;
				lineStyle.m_enumPattern = LinePattern.Solid;
				lineStyle.m_enumAntiAliasing = LineAntialias.None;
				lineStyle.mtwja = jjkna.mtskj;
				RectangleRD savedFrameClip = mtuzw.mttdu();
				mtuzw.mttdv(frameClip);
				// The eight points run as four start-end pairs: top, right, bottom and left edges.
				// The top and bottom pairs reach half a border width past each side so the corners
				// are filled.
				mtuzw.mttde(mtuzw.mttdo(new PointFloat[8]
				{
					new PointFloat(frameLeft - borderWidth / 2f, frameTop),
					new PointFloat(frameRight + borderWidth / 2f, frameTop),
					new PointFloat(frameRight, frameTop),
					new PointFloat(frameRight, frameBottom),
					new PointFloat(frameLeft - borderWidth / 2f, frameBottom),
					new PointFloat(frameRight + borderWidth / 2f, frameBottom),
					new PointFloat(frameLeft, frameBottom),
					new PointFloat(frameLeft, frameTop)
				}, true, lineStyle, false), true);
				mtuzw.mttdv(savedFrameClip);
				lineStyle?.Dispose();
			}
			// Disposes the Fill created last: step 0's when there is one step, otherwise the last
			// step's.
			fill?.Dispose();
		}

		/// <summary>
		/// Builds a wireframe sample for one legend step from the series' own wireframe settings
		/// and draws each returned item with mtuzw.mttde. A wireframe type of zero, or a series
		/// type not listed here, draws nothing. A palette of type Gradient turns on colour
		/// blending.
		/// </summary>
		private void DrawLegendScaleWireframe(object series, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex, bool topToBottom)
		{
			List<jjkqy> list = null;
			switch (series)
			{
			case SurfaceGridSeries3D _:
				{
					SurfaceGridSeries3D surfaceGridSeries3D = series as SurfaceGridSeries3D;
					if (surfaceGridSeries3D.m_wireframeType != 0)
					{
						list = CreateLegendWireframe(x, y, width, height, surfaceGridSeries3D.m_lineStyleWireframe, surfaceGridSeries3D.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceGridSeries3D.m_palette.m_type == PaletteType.Gradient, topToBottom);
					}
					break;
				}
			case SurfaceMeshSeries3D _:
				{
					SurfaceMeshSeries3D surfaceMeshSeries3D = series as SurfaceMeshSeries3D;
					if (surfaceMeshSeries3D.m_wireframeType != 0)
					{
						list = CreateLegendWireframe(x, y, width, height, surfaceMeshSeries3D.m_lineStyleWireframe, surfaceMeshSeries3D.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceMeshSeries3D.m_palette.m_type == PaletteType.Gradient, topToBottom);
					}
					break;
				}
			// Waterfall series use the overload that takes WaterfallWireframeType, passing
			// gridWidth and gridHeight twice.
			case WaterfallSeries3D _:
				WaterfallSeries3D waterfallSeries3D = series as WaterfallSeries3D;
				if (waterfallSeries3D.m_wireframeStyle != 0)
				{
					list = CreateLegendWireframe(x, y, width, height, gridWidth, gridHeight, waterfallSeries3D.m_lineStyleWireframe, waterfallSeries3D.m_wireframeStyle, steps, stepIndex, gridWidth, gridHeight, waterfallSeries3D.m_palette.m_type == PaletteType.Gradient, topToBottom);
				}
				break;
			// An intensity series' wireframe type is converted by jjkrh.mttko before it reaches
			// the SurfaceWireframeType3D overload.
			case SeriesXY.IntensitySeriesBase _:
				SeriesXY.IntensitySeriesBase intensitySeriesBase = series as SeriesXY.IntensitySeriesBase;
				if (intensitySeriesBase.m_wireframeType != 0)
				{
					list = CreateLegendWireframe(x, y, width, height, intensitySeriesBase.m_lineStyleWireframe, jjkrh.mttko(intensitySeriesBase.m_wireframeType), steps, stepIndex, gridWidth, gridHeight, intensitySeriesBase.m_palette.m_type == PaletteType.Gradient, topToBottom);
				}
				break;
			}
			if (list == null)
			{
				return;
			}
			foreach (jjkqy item in list)
			{
				mtuzw.mttde(item, true);
			}
		}

		/// <summary>
		/// The checkbox square, with side legendBox.mtxgo at (x, y), is stored in the series'
		/// mtyio.mtxkh before the mtvtb test, so it is recorded even when nothing is drawn. A
		/// series that is neither SeriesBase3D nor SeriesBaseXY stores no rectangle and passes
		/// false as the visible state to mttec.
		/// </summary>
		private void DrawLegendCheckbox(object series, int x, int y, int size, LegendBoxBase legendBox)
		{
			if (!legendBox.m_bShowCheckboxes)
			{
				return;
			}
			bool isVisible = false;
			int left = x;
			int top = y;
			if (series is SeriesBase3D)
			{
				isVisible = (series as SeriesBase3D).m_bVisible;
				(series as SeriesBase3D).mtyio.mtxkh = new RectangleRD(left, top, legendBox.mtxgo, legendBox.mtxgo);
			}
			else if (series is SeriesBaseXY)
			{
				isVisible = (series as SeriesBaseXY).m_bVisible;
				(series as SeriesBaseXY).mtyio.mtxkh = new RectangleRD(left, top, legendBox.mtxgo, legendBox.mtxgo);
			}
			RectangleRD rect = new RectangleRD(left, top, legendBox.mtxgo, legendBox.mtxgo);
			if (mtvtb(legendBox, ref rect, true))
			{
				RectangleRD savedClip = mtuzw.mttdu();
				mtuzw.mttdv(rect);
				mtuzw.mttec(left, top, legendBox.mtxgo, legendBox.mtxfy, isVisible, legendBox.mtxfs, legendBox.mtxft);
				mtuzw.mttdv(savedClip);
			}
		}

		/// <summary>
		/// Copies colour, pattern and width from the series' wireframe style into a new LineStyle,
		/// so later changes in CreatePaletteWireframe apply only to this copy. The copy is disposed
		/// before returning. PalettedByY uses the step's colour when stepIndex is in range. A type
		/// not listed in the switch yields null, which the caller treats as nothing to draw.
		/// </summary>
		private List<jjkqy> CreateLegendWireframe(float left, float bottom, float width, float height, LineStyle wireframeStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, float gridWidth, float gridHeight, bool gradient, bool topToBottom)
		{
			LineStyle lineStyle = new LineStyle((IChartNode)null);
			lineStyle.mtsnw = wireframeStyle.mtsnw;
			lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
			lineStyle.mtwja = jjkna.mtskj;
			lineStyle.m_dWidth = wireframeStyle.m_dWidth;
			if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < steps.Count)
			{
				lineStyle.mtsnw = steps[stepIndex].mtsnw;
			}
			List<jjkqy> list = null;
			switch (wireframeType)
			{
			case SurfaceWireframeType3D.WireframePalettedByValue:
				list = CreatePaletteWireframe(left, bottom, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lineStyle, gradient, topToBottom);
				break;
			case SurfaceWireframeType3D.WireframeSourcePointColored:
				list = CreateSpectrumWireframe(left, bottom, width, height, gridWidth, gridHeight, wireframeType, lineStyle);
				break;
			case SurfaceWireframeType3D.Wireframe:
			case SurfaceWireframeType3D.WireframePalettedByY:
				list = CreatePaletteWireframe(left, bottom, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lineStyle, gradient, topToBottom);
				break;
			case SurfaceWireframeType3D.DotsSourcePointColored:
				// Dot styles receive the top edge (bottom - height) instead of the bottom, and a
				// width reduced by half a grid cell.
				list = mtvwq(false, left, bottom - height, width - gridWidth / 2f, height, gridWidth, gridHeight);
				break;
			case SurfaceWireframeType3D.DotsPalettedByY:
			case SurfaceWireframeType3D.DotsPalettedByValue:
				list = mtvwr(false, left, bottom - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.mtsnw, steps, stepIndex, gradient, topToBottom);
				break;
			case SurfaceWireframeType3D.Dots:
				list = mtvwr(false, left, bottom - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.mtsnw, steps, stepIndex, false, topToBottom);
				break;
			}
			lineStyle.Dispose();
			return list;
		}

		/// <summary>
		/// Maps each waterfall wireframe type to its SurfaceWireframeType3D counterpart. Any other
		/// waterfall type returns null.
		/// </summary>
		private List<jjkqy> CreateLegendWireframe(float left, float bottom, float width, float height, float gridWidth, float gridHeight, LineStyle wireframeStyle, WaterfallWireframeType wireframeType, List<PaletteStep> steps, int stepIndex, float cellWidth, float cellHeight, bool gradient, bool topToBottom)
		{
			LineStyle lineStyle = new LineStyle((IChartNode)null);
			lineStyle.mtsnw = wireframeStyle.mtsnw;
			lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
			lineStyle.mtwja = jjkna.mtskj;
			lineStyle.m_dWidth = wireframeStyle.m_dWidth;
			if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
			{
				lineStyle.mtsnw = steps[stepIndex].mtsnw;
			}
			List<jjkqy> list = null;
			switch (wireframeType)
			{
			case WaterfallWireframeType.Wireframe:
				list = CreatePaletteWireframe(left, bottom, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lineStyle, gradient, topToBottom);
				break;
			case WaterfallWireframeType.WireframePalettedByY:
				list = CreatePaletteWireframe(left, bottom, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lineStyle, gradient, topToBottom);
				break;
			case WaterfallWireframeType.WireframeSourcePointColored:
				list = CreateSpectrumWireframe(left, bottom, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
				break;
			}
			lineStyle.Dispose();
			return list;
		}

		private List<jjkqy> CreateSpectrumWireframe(float left, float bottom, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle wireframeStyle)
		{
			List<jjkqy> list = new List<jjkqy>();
			ColorRD fromColor = ColorRD.Red;
			ColorRD toColor = ColorRD.Violet;
			PointFloat[] points = new PointFloat[2];
			bottom -= 1f;
			int colorCount = ColorSpectrumArray.Length;
			float segmentWidth = width / (float)(colorCount - 1);
			float segmentStart = left;
			int colorIndex = 0;
			float x = left;
			// Draws a vertical line every stepX. colorIndex advances at most one segment per line,
			// so stepX must not exceed segmentWidth for the colours to keep up with x.
			while (x < left + width)
			{
				if (segmentStart + segmentWidth < x)
				{
					segmentStart += segmentWidth;
					colorIndex++;
				}
				double percent = (x - segmentStart) / segmentWidth * 100f;
				fromColor = ColorSpectrumArray[colorIndex];
				toColor = ColorSpectrumArray[colorIndex + 1];
				points[0] = new PointFloat(x, bottom);
				points[1] = new PointFloat(x, bottom - height);
				LineStyle lineStyle = new LineStyle((IChartNode)null);
				lineStyle.mtsnw = fromColor.mtssg(toColor, percent);
				lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
				lineStyle.mtwja = wireframeStyle.mtwja;
				lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
				lineStyle.m_dWidth = wireframeStyle.m_dWidth;
				lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
				list.Add(mtuzw.mttdo(points, true, lineStyle, false));
				lineStyle.Dispose();
				x += stepX;
			}
			// Draws horizontal rows every stepY from the bottom up, each split into stepX-long
			// pieces coloured like the vertical lines. Segment tracking restarts at the left edge
			// for every row.
			for (float y = bottom; bottom - height < y; y -= stepY)
			{
				segmentStart = left;
				colorIndex = 0;
				for (float rowX = left; rowX < left + width; rowX += stepX)
				{
					// A piece that would cross the right edge is pulled back to end exactly at
					// left + width. rowX then reaches the edge and the row ends.
					if (left + width < rowX + stepX)
					{
						rowX = left + width - stepX;
					}
					if (segmentStart + segmentWidth < rowX)
					{
						segmentStart += segmentWidth;
						colorIndex++;
					}
					double rowPercent = (rowX - segmentStart) / segmentWidth * 100f;
					fromColor = ColorSpectrumArray[colorIndex];
					toColor = ColorSpectrumArray[colorIndex + 1];
					points[0] = new PointFloat(rowX, y);
					points[1] = new PointFloat(rowX + stepX, y);
					LineStyle lineStyle = new LineStyle((IChartNode)null);
					lineStyle.mtsnw = fromColor.mtssg(toColor, rowPercent);
					lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
					lineStyle.mtwja = wireframeStyle.mtwja;
					lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
					lineStyle.m_dWidth = wireframeStyle.m_dWidth;
					lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
					list.Add(mtuzw.mttdo(points, true, lineStyle, false));
					lineStyle.Dispose();
				}
			}
			return list;
		}

		/// <summary>
		/// Builds the grid for one palette step. With gradient on, colours blend from startColor to
		/// endColor by line position, percent = 100 * index / (height / stepY). For example, height
		/// 30 and stepY 10 give three lines at 0, 33.3 and 66.7.
		/// </summary>
		private List<jjkqy> CreatePaletteWireframe(float left, float bottom, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, LineStyle wireframeStyle, bool gradient, bool topToBottom)
		{
			List<jjkqy> list = new List<jjkqy>();
			ColorRD endColor = steps[stepIndex].mtsnw;
			// Step 0 has no previous step, so its blend starts and ends on its own colour.
			ColorRD startColor = ((1 <= stepIndex) ? steps[stepIndex - 1].mtsnw : endColor);
			double lineIndex = 0.0;
			double lineCount = height / stepY;
			// Plain Wireframe ignores palette colours and the gradient flag and uses the style's
			// own colour. The paletted types set the style to the step colour, changing only the
			// copy made in CreateLegendWireframe. In top-to-bottom layout they also swap the two
			// end colours, so the blend runs the other way.
			if (wireframeType == SurfaceWireframeType3D.Wireframe)
			{
				gradient = false;
				endColor = wireframeStyle.mtsnw;
			}
			else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
			{
				wireframeStyle.mtsnw = endColor;
				if (topToBottom)
				{
					ColorRD swap = endColor;
					endColor = startColor;
					startColor = swap;
				}
			}
			PointFloat[] points = new PointFloat[2];
			bottom -= 1f;
			// stepY may be clamped to height for the vertical segments, so the original value is
			// kept for the horizontal rows.
			float originalStepY = stepY;
			for (float x = left; x < left + width; x += stepX)
			{
				if (gradient)
				{
					lineIndex = 0.0;
					// A step shorter than one grid cell gets a single segment covering its full
					// height.
					if (height < stepY)
					{
						stepY = height;
					}
					bool more = true;
					for (float y = bottom; bottom - height < y && more; y -= stepY)
					{
						// The last segment is shifted so it ends exactly at the top edge, and then
						// the column ends.
						if (y - stepY < bottom - height)
						{
							y = bottom - height + stepY;
							more = false;
						}
						double percent = 100.0 * lineIndex / lineCount;
						points[0] = new PointFloat(x, y);
						points[1] = new PointFloat(x, y - stepY);
						LineStyle lineStyle = new LineStyle((IChartNode)null);
						lineStyle.mtsnw = startColor.mtssg(endColor, percent);
						lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
						lineStyle.mtwja = wireframeStyle.mtwja;
						lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
						lineStyle.m_dWidth = wireframeStyle.m_dWidth;
						lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
						list.Add(mtuzw.mttdo(points, true, lineStyle, false));
						lineIndex += 1.0;
						lineStyle.Dispose();
					}
				}
				else
				{
					// Without gradient, each column is one full-height line drawn with the style
					// itself.
					points[0] = new PointFloat(x, bottom);
					points[1] = new PointFloat(x, bottom - height);
					list.Add(mtuzw.mttdo(points, true, wireframeStyle, false));
				}
			}
			lineIndex = 0.0;
			stepY = originalStepY;
			// Rows restart lineIndex at zero, so row colours follow the same percent sequence from
			// the bottom as the column segments.
			for (float rowY = bottom; bottom - height < rowY; rowY -= stepY)
			{
				LineStyle lineStyle = new LineStyle((IChartNode)null);
				lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
				lineStyle.mtwja = wireframeStyle.mtwja;
				lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
				lineStyle.m_dWidth = wireframeStyle.m_dWidth;
				lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
				points[0] = new PointFloat(left, rowY);
				points[1] = new PointFloat(left + width, rowY);
				if (gradient)
				{
					double rowPercent = 100.0 * lineIndex / lineCount;
					lineStyle.mtsnw = startColor.mtssg(endColor, rowPercent);
					list.Add(mtuzw.mttdo(points, true, lineStyle, false));
					lineIndex += 1.0;
				}
				else
				{
					lineStyle.mtsnw = wireframeStyle.mtsnw;
					list.Add(mtuzw.mttdo(points, true, lineStyle, false));
				}
				lineStyle.Dispose();
			}
			return list;
		}
	}
}
