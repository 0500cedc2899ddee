/*
 * Draws the palette and entry parts of legend boxes for surface, waterfall and intensity series.
 * The horizontal colour scale gets one cell per palette step, with optional contour-line separator
 * strips, a wireframe sample clipped into each cell, value labels dropped when they would overlap,
 * and a border frame. Wireframe samples are chosen by series type and wireframe type, working on a
 * temporary copy of the series' wireframe line style that is disposed after use. Checkbox
 * rectangles are written back onto the series' legend objects, and texts are queued into a shared
 * BatchTextDrawItem list instead of being drawn at once. Every step that narrows the renderer's
 * clip rectangle restores the previous one afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// With FromSurfacePoints, splits rect into ColorSpectrumArray.Length - 1 equal bands
		/// stacked from the top, each a gradient from spectrum colour i+1 to colour i; any other
		/// style fills rect once. For example, 5 spectrum colours and a height of 40 give 4 bands
		/// of 10. The colours are written into the caller's fill, so afterwards it holds the last
		/// band's pair.
		/// </summary>
		private void FillPaletteRect(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD clipRect)
		{
			if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
			{
				// Band height stays a float, so the bands fill the height exactly without
				// rounding.
				float bandHeight = rect.Height / (float)(ColorSpectrumArray.Length - 1);
				float bandY = rect.Y;
				for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
				{
					RectangleRD bandRect = new RectangleRD(rect.X, bandY, rect.Width, bandHeight);
					fill.m_color = ColorSpectrumArray[i + 1];
					fill.m_colorGradient = ColorSpectrumArray[i];
					FillRectangleClipped(bandRect, fill, true, clipRect);
					bandY += bandHeight;
				}
			}
			else
			{
				FillRectangleClipped(rect, fill, true, clipRect);
			}
		}

		/// <summary>
		/// Lays out the scale left to right from origin offset by the border width. Each cell's
		/// width is proportional to its step's value span, and a separator strip of the contour
		/// line width follows each cell. Labels go below the scale, and every label is added to
		/// labels and texts together so both lists keep the same indexes. Fill objects are created
		/// per cell and disposed in turn.
		/// </summary>
		private void DrawHorizontalPaletteScale(int x, int y, int labelOffsetY, object series, double contourLineWidth, ColorRD baseColor, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt origin, List<TextWithDimensions> labels, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
		{
			LegendBoxSurfaces legendBoxSurfaces = GetSurfaceScaleLegend(legendBox);
			float lineWidth = (float)contourLineWidth;
			float borderWidth = legendBoxSurfaces.m_iScaleBorderWidth;
			float scaleWidth = legendBoxSurfaces.m_iScaleSizeDim1;
			float scaleHeight = legendBoxSurfaces.m_iScaleSizeDim2;
			float posX = origin.X + borderWidth;
			float posY = origin.Y + borderWidth;
			ColorRD textColor = legendBox.mtxfv;
			global::ElvaRo.RenderingDefinitions.SharedFont font = legendBox.m_fontValueText;
			SizeDoubleXY gridSize = legendBoxSurfaces.m_sizeGrid;
			float scaleLeft = x + posX;
			float scaleTop = y + posY;
			// The contour width is zeroed when the series has no contour lines, so no separator
			// strips are drawn and no width is reserved for them.
			if (series is WaterfallSeries3D)
			{
				lineWidth = (float)((((series as WaterfallSeries3D).m_contourLineStyle == WaterfallContourLineType.None) ? 0.0 : contourLineWidth));
			}
			else if (series is SurfaceGridSeries3D)
			{
				lineWidth = (float)((((series as SurfaceGridSeries3D).m_contourLineType == ContourLineType3D.None) ? 0.0 : contourLineWidth));
			}
			else if (series is SurfaceMeshSeries3D)
			{
				lineWidth = (float)((((series as SurfaceMeshSeries3D).m_contourLineType == ContourLineType3D.None) ? 0.0 : contourLineWidth));
			}
			else if (series is IntensitySeriesBase)
			{
				lineWidth = (float)((((series as IntensitySeriesBase).m_contourLineType == ContourLineTypeXY.None) ? 0.0 : contourLineWidth));
			}
			// Rounds to whole pixels, e.g. 1.6 becomes 2.
			lineWidth = (int)(lineWidth + 0.5f);
			// A null m_listSteps counts as zero steps.
			int stepCount = (palette.m_listSteps?.Count).GetValueOrDefault();
			// Calls rblhk to rebuild rblhf and rblhg when either is missing or its count differs
			// from the step count.
			if (palette.rblhf == null || palette.rblhf.Count != stepCount || palette.rblhg == null || palette.rblhg.Count != stepCount)
			{
				palette.rblhk();
			}
			List<PaletteStep> steps = palette.rblhg;
			int count = steps.Count;
			// With no steps nothing is drawn, not even the frame.
			if (count < 1)
			{
				return;
			}
			// These defaults apply when m_listSteps is empty; the first cell then takes the whole
			// available width.
			double valueRange = 1.0;
			double availableWidth = legendBoxSurfaces.m_iScaleSizeDim1;
			double stepRange = 1.0;
			if (palette.m_listSteps != null && palette.m_listSteps.Count > 0)
			{
				// The value range runs from the palette minimum to the last step's maximum, and
				// one separator width per step is taken off the scale. Example: a 200 px scale
				// with 4 steps and 2 px lines leaves 192 px for cells.
				valueRange = steps[count - 1].m_dMaxValue - palette.m_dMinValue;
				availableWidth -= count * lineWidth;
				stepRange = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
			}
			string label = "";
			RectangleRD labelRect = RectangleRD.Empty;
			// Stops when the separators use up all of the width.
			if (availableWidth <= 0.0)
			{
				return;
			}
			// The first cell's share is its span over the whole range, and the fraction lost by
			// truncation is carried forward. Example: 192 * 25 / 100 = 48 with nothing carried.
			double widthRemainder = availableWidth * stepRange / valueRange;
			float stepWidth = (int)widthRemainder;
			widthRemainder -= (double)stepWidth;
			RectangleRD stepRect = new RectangleRD(scaleLeft, scaleTop, stepWidth, scaleHeight);
			Fill fill = CreateScaleCellFill(fillStyle, palette, steps, baseColor, 0, true, false);
			float gridWidth = (float)gridSize.Width;
			float gridHeight = (float)gridSize.Height;
			RectangleRD clipRect = stepRect;
			// Only cells that overlap the legend box's visible area are drawn, and clipRect is
			// narrowed to that overlap. The clip is set around the wireframe so its lines stay
			// inside the cell.
			if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, false))
			{
				FillPaletteRect(fillStyle, stepRect, fill, clipRect);
				RectangleRD scissorRect = m_rd.GetClipRect();
				m_rd.SetClipRect(clipRect);
				DrawHorizontalWireframeSample(series, scaleLeft, scaleTop, gridWidth, gridHeight, stepWidth, scaleHeight, steps, 0);
				m_rd.SetClipRect(scissorRect);
			}
			// The separator after the first cell is a solid strip in step 0's nominal colour. The
			// fill object is reused by overwriting its colour and style.
			if (lineWidth > 0f)
			{
				stepRect = new RectangleRD((int)(scaleLeft + stepWidth), (int)scaleTop, lineWidth, scaleHeight);
				fill.m_color = GetNominalColor(series, steps, 0);
				fill.m_enumGradientFillType = GradientFill.Solid;
				fill.m_enumStyle = RectFillStyle.ColorOnly;
				RectangleRD lineClipRect = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
				if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref lineClipRect, false))
				{
					FillRectangleClipped(stepRect, fill, true, lineClipRect);
				}
			}
			// Labels sit below the scale with a gap of twice the border width.
			int labelGap = legendBoxSurfaces.m_iScaleBorderWidth * 2;
			// Index -1 asks for the palette's minimum value label, which is centred on the scale's
			// left edge. It is queued only when m_bShowMinValueLegendLabel is set. The text item
			// takes a ref to the measured rectangle of the label just added.
			label = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, -1);
			float labelX = 0f;
			float labelY = 0f;
			if (!string.IsNullOrEmpty(label))
			{
				labelRect = amxcp(label, font);
				labelX = x + posX - labelRect.Width / 2f;
				labelY = (y + (float)origin.Y + labelOffsetY) + scaleHeight + labelGap;
				labelRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
				if (palette.m_bShowMinValueLegendLabel)
				{
					labels.Add(new TextWithDimensions(label, labelRect, false));
					texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurfaces, null, label, new global::ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, textColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref labels[labels.Count - 1].m_rectTextMeasured));
				}
			}
			// posX is relative to origin, which is why x and y are added again when cells are
			// placed.
			posX += stepWidth + lineWidth;
			for (int i = 1; i < count; i++)
			{
				// Each later cell's width comes from its step's value span. Fractions build up in
				// widthRemainder, and once they reach 1 the cell gains a pixel. Example: with 0.6
				// carried, an exact width of 47.6 gives 47 plus 0.6 = 1.2, so the cell becomes 48
				// and 0.2 is carried. This keeps the total close to availableWidth.
				stepRange = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
				double exactWidth = stepRange * availableWidth / valueRange;
				stepWidth = (int)exactWidth;
				exactWidth -= (double)stepWidth;
				widthRemainder += exactWidth;
				if (1.0 <= widthRemainder)
				{
					stepWidth++;
					widthRemainder -= 1.0;
				}
				stepRect = new RectangleRD(x + posX, y + posY, stepWidth, scaleHeight);
				// The previous cell's fill is disposed before the next one is created.
				fill?.Dispose();
				fill = CreateScaleCellFill(fillStyle, palette, steps, baseColor, i, true, false);
				clipRect = stepRect;
				if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, false))
				{
					FillPaletteRect(fillStyle, stepRect, fill, clipRect);
					RectangleRD scissorRect2 = m_rd.GetClipRect();
					m_rd.SetClipRect(clipRect);
					DrawHorizontalWireframeSample(series, x + posX, y + posY, gridWidth, gridHeight, stepWidth, scaleHeight, steps, i);
					m_rd.SetClipRect(scissorRect2);
				}
				// Index i-1 gives the boundary value between steps i-1 and i, which is step i-1's
				// maximum. It is centred on this cell's left edge.
				label = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, i - 1);
				labelRect = amxcp(label, font);
				labelX = x + posX - labelRect.Width / 2f;
				labelY = (y + (float)origin.Y + labelOffsetY) + scaleHeight + labelGap;
				labelRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
				// An inner boundary label is skipped when it overlaps any label already placed or
				// when its step's m_bShowLegendLabel is off.
				if (i < count - 1 && !AnyLabelIntersects(labels, labelRect))
				{
					if (steps[i - 1].m_bShowLegendLabel)
					{
						labels.Add(new TextWithDimensions(label, labelRect, false));
						texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurfaces, null, label, new global::ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, textColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref labels[labels.Count - 1].m_rectTextMeasured));
					}
				}
				else if (i == count - 1)
				{
					// At the last boundary the label is also tested against where the maximum
					// value label will sit, one cell plus a separator further right. If they would
					// overlap, this one gives way.
					string nextLabel = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, count - 1);
					RectangleRD nextLabelRect = amxcp(nextLabel, font);
					nextLabelRect.Location = new global::ElvaRo.RenderingDefinitions.PointFloat((int)(labelX + (float)stepWidth + lineWidth), (int)labelY);
					if (steps[i - 1].m_bShowLegendLabel && !AnyLabelIntersects(labels, labelRect) && !AnyLabelIntersects(new List<TextWithDimensions>
					{
						new TextWithDimensions(label, labelRect, false)
					}, nextLabelRect))
					{
						labels.Add(new TextWithDimensions(label, labelRect, false));
						texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurfaces, null, label, new global::ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, textColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref labels[labels.Count - 1].m_rectTextMeasured));
					}
				}
				// Separators are drawn here only between cells; the one closing the scale is drawn
				// after the loop.
				if (lineWidth > 0f && i < count - 1)
				{
					stepRect = new RectangleRD((int)(x + posX + (float)stepWidth), (int)(y + posY), lineWidth, scaleHeight);
					fill.m_color = GetNominalColor(series, steps, i);
					fill.m_enumStyle = RectFillStyle.ColorOnly;
					fill.m_enumGradientFillType = GradientFill.Solid;
					RectangleRD stepLineClipRect = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
					if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref stepLineClipRect, false))
					{
						FillRectangleClipped(stepRect, fill, true, stepLineClipRect);
					}
				}
				posX += stepWidth + lineWidth;
			}
			if (lineWidth > 0f && 0 < count)
			{
				// The closing separator ends at posX and uses the last step's nominal colour.
				stepRect = new RectangleRD((int)(x + posX - lineWidth), (int)(y + posY), lineWidth, scaleHeight);
				fill.m_color = GetNominalColor(series, steps, count - 1);
				fill.m_enumStyle = RectFillStyle.ColorOnly;
				fill.m_enumGradientFillType = GradientFill.Solid;
				RectangleRD lastLineClipRect = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
				if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref lastLineClipRect, false))
				{
					FillRectangleClipped(stepRect, fill, true, lastLineClipRect);
				}
			}
			// The maximum value label is centred on the scale's right end. Its entry in labels
			// gets an empty rectangle, which the text item then fills through the ref.
			if (steps[count - 1].m_bShowLegendLabel)
			{
				label = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, count - 1);
				labelRect = amxcp(label, font);
				labels.Add(new TextWithDimensions(label, RectangleRD.Empty, false));
				int lastLabelX = (int)(x + posX - labelRect.Width / 2f);
				int lastLabelY = (int)(y + origin.Y + labelOffsetY + scaleHeight + labelGap);
				texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurfaces, null, label, new global::ElvaRo.RenderingDefinitions.PointFloat(lastLabelX, lastLabelY), font, textColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref labels[labels.Count - 1].m_rectTextMeasured));
				// These bounds are the rectangle amxcp returned, shifted by the label's drawing
				// position.
				RectangleRD lastLabelBounds = labelRect;
				lastLabelBounds.X += lastLabelX;
				lastLabelBounds.Y += lastLabelY;
				// Walks back from the text queued just before the last one, removing each earlier
				// item whose m_rectFTextMeasured overlaps the final label from both texts and
				// labels. The walk stops at the first item that does not overlap. At index 0 the
				// item after it is removed instead.
				for (int j = texts.Count - 2; 0 <= j; j--)
				{
					RectangleRD otherBounds = texts[j].m_rectFTextMeasured;
					if (!lastLabelBounds.IntersectsWith(otherBounds))
					{
						break;
					}
					if (j == 0)
					{
						texts.RemoveAt(j + 1);
						labels.RemoveAt(j + 1);
					}
					else
					{
						texts.RemoveAt(j);
						labels.RemoveAt(j);
					}
				}
			}
			// The frame lines are centred half a border width outside the scale. The right edge
			// follows posX, so it matches the width actually drawn, while the clip below uses the
			// nominal scale size plus a full border on each side.
			float frameLeft = (float)scaleLeft - borderWidth / 2f;
			float frameTop = (float)scaleTop - borderWidth / 2f;
			float frameRight = x + posX + borderWidth / 2f;
			float frameBottom = (float)scaleTop + scaleHeight + borderWidth / 2f;
			clipRect = new RectangleRD((float)scaleLeft - borderWidth, (float)scaleTop - borderWidth, (float)scaleWidth + borderWidth * 2f, (float)scaleHeight + borderWidth * 2f);
			if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, false))
			{
				RectangleRD scissorRect3 = m_rd.GetClipRect();
				// The eight points are turned into line data drawn with the border width and
				// m_scaleBorderColor. The clip is set only for the draw, and the draw data is
				// disposed right after.
				global::ElvaRo.RenderingEngine.DrawData brush = m_rd.MakeLineDrawData(new PointFloat[8]
				{
					new PointFloat(frameLeft - borderWidth / 2f, frameTop),
					new PointFloat(frameRight + borderWidth / 2f, frameTop),
					new PointFloat(frameRight, frameTop),
					new PointFloat(frameRight, frameBottom),
					new PointFloat(frameLeft - borderWidth / 2f, frameBottom),
					new PointFloat(frameRight + borderWidth / 2f, frameBottom),
					new PointFloat(frameLeft, frameBottom),
					new PointFloat(frameLeft, frameTop)
				}.ToRenderingType(), true, borderWidth, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, legendBoxSurfaces.m_scaleBorderColor.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
				m_rd.SetClipRect(clipRect);
				m_rd.DrawWithDrawData(brush);
				global::ElvaRo.RenderingEngine.DrawData.Dispose(brush);
				m_rd.SetClipRect(scissorRect3);
			}
			// Disposes the fill left over from the last cell.
			if (fill != null)
			{
				fill.Dispose();
			}
		}

		/// <summary>
		/// Chooses the line generator by series type. It only acts when the wireframe type is
		/// non-zero, passes the gradient flag when the palette type is Gradient, and converts an
		/// intensity series' type with To3DType. Any other series, or a zero type, draws nothing.
		/// The returned lines are combined into one draw data, drawn and disposed.
		/// </summary>
		private void DrawHorizontalWireframeSample(object series, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex)
		{
			List<global::ElvaRo.RenderingEngine.DrawData> lines = null;
			if (series is SurfaceGridSeries3D)
			{
				SurfaceGridSeries3D surfaceGridSeries = series as SurfaceGridSeries3D;
				if (surfaceGridSeries.m_wireframeType != 0)
				{
					lines = CreateHorizontalWireframeSample(x, y, width, height, gridWidth, gridHeight, (LineStyle)surfaceGridSeries.m_lineStyleWireframe, surfaceGridSeries.m_wireframeType, steps, stepIndex, surfaceGridSeries.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if (series is SurfaceMeshSeries3D)
			{
				SurfaceMeshSeries3D surfaceMeshSeries = series as SurfaceMeshSeries3D;
				if (surfaceMeshSeries.m_wireframeType != 0)
				{
					lines = CreateHorizontalWireframeSample(x, y, width, height, gridWidth, gridHeight, (LineStyle)surfaceMeshSeries.m_lineStyleWireframe, surfaceMeshSeries.m_wireframeType, steps, stepIndex, surfaceMeshSeries.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if (series is WaterfallSeries3D)
			{
				WaterfallSeries3D waterfallSeries = series as WaterfallSeries3D;
				if (waterfallSeries.m_wireframeStyle != 0)
				{
					lines = ShowGridlinesWF(x, y, width, height, gridWidth, gridHeight, (LineStyle)waterfallSeries.m_lineStyleWireframe, waterfallSeries.m_wireframeStyle, steps, stepIndex, waterfallSeries.m_palette.m_type == PaletteType.Gradient);
				}
			}
			else if (series is IntensitySeriesBase)
			{
				IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
				if (intensitySeries.m_wireframeType != 0)
				{
					lines = CreateHorizontalWireframeSample(x, y, width, height, gridWidth, gridHeight, intensitySeries.m_lineStyleWireframe, ElvaRo.Common.InternalExtensions.InternalExtensions.To3DType(intensitySeries.m_wireframeType), steps, stepIndex, intensitySeries.m_palette.m_type == PaletteType.Gradient);
				}
			}
			if (lines != null)
			{
				global::ElvaRo.RenderingEngine.DrawData linesBatch = m_rd.CombineDrawData(lines, false, true);
				m_rd.DrawWithDrawData(linesBatch);
				global::ElvaRo.RenderingEngine.DrawData.Dispose(linesBatch);
			}
		}

		/// <summary>
		/// Linear scan over the measured rectangles; an empty list returns false.
		/// </summary>
		private bool AnyLabelIntersects(List<TextWithDimensions> labels, RectangleRD rect)
		{
			foreach (TextWithDimensions item in labels)
			{
				if (item.m_rectTextMeasured.IntersectsWith(rect))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same dispatch as the horizontal version, with flipped passed through. Waterfall series
		/// go to their own CreateVerticalWireframeSample overload.
		/// </summary>
		private void DrawVerticalWireframeSample(object series, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex, bool flipped)
		{
			List<global::ElvaRo.RenderingEngine.DrawData> lines = null;
			if (series is SurfaceGridSeries3D)
			{
				SurfaceGridSeries3D surfaceGridSeries = series as SurfaceGridSeries3D;
				if (surfaceGridSeries.m_wireframeType != 0)
				{
					lines = CreateVerticalWireframeSample(x, y, width, height, (LineStyle)surfaceGridSeries.m_lineStyleWireframe, surfaceGridSeries.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceGridSeries.m_palette.m_type == PaletteType.Gradient, flipped);
				}
			}
			else if (series is SurfaceMeshSeries3D)
			{
				SurfaceMeshSeries3D surfaceMeshSeries = series as SurfaceMeshSeries3D;
				if (surfaceMeshSeries.m_wireframeType != 0)
				{
					lines = CreateVerticalWireframeSample(x, y, width, height, (LineStyle)surfaceMeshSeries.m_lineStyleWireframe, surfaceMeshSeries.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceMeshSeries.m_palette.m_type == PaletteType.Gradient, flipped);
				}
			}
			else if (series is WaterfallSeries3D)
			{
				WaterfallSeries3D waterfallSeries = series as WaterfallSeries3D;
				if (waterfallSeries.m_wireframeStyle != 0)
				{
					lines = CreateVerticalWireframeSample(x, y, width, height, gridWidth, gridHeight, (LineStyle)waterfallSeries.m_lineStyleWireframe, waterfallSeries.m_wireframeStyle, steps, stepIndex, gridWidth, gridHeight, waterfallSeries.m_palette.m_type == PaletteType.Gradient, flipped);
				}
			}
			else if (series is IntensitySeriesBase)
			{
				IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
				if (intensitySeries.m_wireframeType != 0)
				{
					lines = CreateVerticalWireframeSample(x, y, width, height, intensitySeries.m_lineStyleWireframe, ElvaRo.Common.InternalExtensions.InternalExtensions.To3DType(intensitySeries.m_wireframeType), steps, stepIndex, gridWidth, gridHeight, intensitySeries.m_palette.m_type == PaletteType.Gradient, flipped);
				}
			}
			if (lines != null)
			{
				global::ElvaRo.RenderingEngine.DrawData linesBatch = m_rd.CombineDrawData(lines, false, true);
				m_rd.DrawWithDrawData(linesBatch);
				global::ElvaRo.RenderingEngine.DrawData.Dispose(linesBatch);
			}
		}

		/// <summary>
		/// Draws a square of m_iLegendBoxCheckBoxSize at x, y when checkboxes are shown. Its
		/// visible part, truncated to integers, is recorded on the series' legend object, and a
		/// hidden box records RectangleRD.Empty so no earlier rectangle is left behind.
		/// </summary>
		private void DrawLegendCheckbox(object series, int x, int y, int rowHeight, LegendBoxBase legendBox)
		{
			if (!legendBox.m_bShowCheckboxes)
			{
				return;
			}
			bool isChecked = false;
			int boxX = x;
			int boxY = y;
			RectangleRD boxRect = new RectangleRD(boxX, boxY, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_iLegendBoxCheckBoxSize);
			if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref boxRect, false))
			{
				// The check state mirrors m_bVisible for 3D, XY and polar series. An intensity
				// layer always shows as checked and records no rectangle.
				switch (series)
				{
				case SeriesBase3D series3D:
					isChecked = series3D.m_bVisible;
					series3D.m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD((int)boxRect.X, (int)boxRect.Y, (int)boxRect.Width, (int)boxRect.Height);
					break;
				case SeriesBaseXY seriesXY:
					isChecked = seriesXY.m_bVisible;
					seriesXY.mtyio.m_rectLegendCheckBox = new RectangleRD((int)boxRect.X, (int)boxRect.Y, (int)boxRect.Width, (int)boxRect.Height);
					break;
				case PointLineSeriesPolar seriesPolar:
					isChecked = seriesPolar.m_bVisible;
					seriesPolar.m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD((int)boxRect.X, (int)boxRect.Y, (int)boxRect.Width, (int)boxRect.Height);
					break;
				case PersistentSeriesRenderingIntensityLayer _:
					isChecked = true;
					break;
				}
				RectangleRD scissorRect = m_rd.GetClipRect();
				m_rd.SetClipRect(boxRect);
				// The box is drawn at its full position while the clip limits it to the visible
				// part.
				m_rd.DrawCheckBox(boxX, boxY, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_iLegendBoxCheckBoxBorderWidth, isChecked, legendBox.m_colorCheckBox, legendBox.m_colorCheckMark);
				m_rd.SetClipRect(scissorRect);
			}
			else
			{
				switch (series)
				{
				case SeriesBase3D hiddenSeries3D:
					hiddenSeries3D.m_legendBoxObject.m_rectLegendCheckBox = RectangleRD.Empty;
					break;
				case SeriesBaseXY hiddenSeriesXY:
					hiddenSeriesXY.mtyio.m_rectLegendCheckBox = RectangleRD.Empty;
					break;
				case PointLineSeriesPolar hiddenSeriesPolar:
					hiddenSeriesPolar.m_legendBoxObject.m_rectLegendCheckBox = RectangleRD.Empty;
					break;
				}
			}
		}

		/// <summary>
		/// Queues the entry text at its grid cell, shifted back by the scroll offsets. Example:
		/// left 10, margin 4, column 2, width 80 and no scroll give x = 174. Texts that are null,
		/// empty or outside the visible area are skipped, and overflowed is set to false on every
		/// path.
		/// </summary>
		private void DrawLegendEntryText(LegendBoxBase legendBox, int left, int top, int column, int row, int columnWidth, int rowHeight, int scrollX, int scrollY, int margin, global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD color, List<TextWithDimensions> labels, int index, out bool overflowed, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
		{
			overflowed = false;
			if (labels[index].m_strText == null)
			{
				return;
			}
			string text = labels[index].m_strText ?? "";
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			int textX = left + margin + column * columnWidth - scrollX;
			int textY = top + margin + row * rowHeight - scrollY;
			RectangleRD textSize = amxcp(text, font);
			RectangleRD textRect = new RectangleRD(textX, textY, textSize.Width, textSize.Height);
			if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref textRect, false))
			{
				// When the visible rectangle is narrower than the text, AppendCategIfTextLength
				// may change text and textRect before the item is queued.
				if (textRect.Width < textSize.Width)
				{
					AppendCategIfTextLength(ref text, font, amxcp, ref textRect, textX);
				}
				texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBox, null, text, new global::ElvaRo.RenderingDefinitions.PointFloat(textX, textY), font, color, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref labels[index].m_rectTextMeasured));
			}
		}

		/// <summary>
		/// Copies colour, pattern and width into a mitered temporary style. With
		/// WireframePalettedByY, the colour comes from the step at stepIndex when that index is in
		/// range. The dot generators get y - height and a width reduced by half a grid cell, and
		/// plain Dots always passes gradient false. None, or any unhandled type, returns null.
		/// </summary>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateVerticalWireframeSample(float x, float y, float width, float height, LineStyle sourceLineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, float gridWidth, float gridHeight, bool gradient, bool flipped)
		{
			LineStyle lineStyle = new LineStyle(null);
			lineStyle.m_color = sourceLineStyle.m_color;
			lineStyle.m_enumPattern = sourceLineStyle.m_enumPattern;
			lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			lineStyle.m_dWidth = sourceLineStyle.m_dWidth;
			if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < steps.Count)
			{
				lineStyle.m_color = steps[stepIndex].m_color;
			}
			List<global::ElvaRo.RenderingEngine.DrawData> result = null;
			switch (wireframeType)
			{
			case SurfaceWireframeType3D.Dots:
				result = ShowDepthColoredFieldGridDotsWF(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.m_color, steps, stepIndex, false, flipped);
				break;
			case SurfaceWireframeType3D.DotsPalettedByY:
			case SurfaceWireframeType3D.DotsPalettedByValue:
				result = ShowDepthColoredFieldGridDotsWF(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.m_color, steps, stepIndex, gradient, flipped);
				break;
			case SurfaceWireframeType3D.DotsSourcePointColored:
				result = ShowDepthColoredFieldGridDots(false, x, y - height, width - gridWidth / 2f, height, gridWidth, gridHeight);
				break;
			case SurfaceWireframeType3D.Wireframe:
			case SurfaceWireframeType3D.WireframePalettedByY:
			case SurfaceWireframeType3D.WireframePalettedByValue:
				result = ShowGridLinesTransWF(x, y, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lineStyle, gradient, flipped);
				break;
			case SurfaceWireframeType3D.WireframeSourcePointColored:
				result = ShowGridLinesSurfaceWF(x, y, width, height, gridWidth, gridHeight, wireframeType, lineStyle);
				break;
			case SurfaceWireframeType3D.None:
				break;
			}
			lineStyle.Dispose();
			return result;
		}

		/// <summary>
		/// Maps the three waterfall wireframe types onto their 3D equivalents; any other value
		/// returns null. The grid size comes from gridWidth and gridHeight.
		/// </summary>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateVerticalWireframeSample(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle sourceLineStyle, WaterfallWireframeType wireframeType, List<PaletteStep> steps, int stepIndex, float cellWidth, float cellHeight, bool gradient, bool flipped)
		{
			LineStyle lineStyle = new LineStyle(null);
			lineStyle.m_color = sourceLineStyle.m_color;
			lineStyle.m_enumPattern = sourceLineStyle.m_enumPattern;
			lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			lineStyle.m_dWidth = sourceLineStyle.m_dWidth;
			if (wireframeType == WaterfallWireframeType.WireframePalettedByY && stepIndex < steps.Count)
			{
				lineStyle.m_color = steps[stepIndex].m_color;
			}
			List<global::ElvaRo.RenderingEngine.DrawData> result = null;
			switch (wireframeType)
			{
			case WaterfallWireframeType.Wireframe:
				result = ShowGridLinesTransWF(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lineStyle, gradient, flipped);
				break;
			case WaterfallWireframeType.WireframePalettedByY:
				result = ShowGridLinesTransWF(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lineStyle, gradient, flipped);
				break;
			case WaterfallWireframeType.WireframeSourcePointColored:
				result = ShowGridLinesSurfaceWF(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
				break;
			}
			lineStyle.Dispose();
			return result;
		}

		/// <summary>
		/// Horizontal counterpart. For dots it reduces the height, not the width, by half a grid
		/// cell and never flips. The line colour stays the series' wireframe colour for every type.
		/// </summary>
		private List<global::ElvaRo.RenderingEngine.DrawData> CreateHorizontalWireframeSample(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle sourceLineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient)
		{
			LineStyle lineStyle = new LineStyle(null);
			lineStyle.m_color = sourceLineStyle.m_color;
			lineStyle.m_enumPattern = sourceLineStyle.m_enumPattern;
			lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			lineStyle.m_dWidth = sourceLineStyle.m_dWidth;
			List<global::ElvaRo.RenderingEngine.DrawData> result = null;
			switch (wireframeType)
			{
			case SurfaceWireframeType3D.Dots:
				result = ShowDepthColoredFieldGridDotsWF(true, x, y, gridWidth, gridHeight, width, height - gridHeight / 2f, wireframeType, lineStyle.m_color, steps, stepIndex, false, false);
				break;
			case SurfaceWireframeType3D.DotsPalettedByY:
			case SurfaceWireframeType3D.DotsPalettedByValue:
				result = ShowDepthColoredFieldGridDotsWF(true, x, y, gridWidth, gridHeight, width, height - gridHeight / 2f, wireframeType, lineStyle.m_color, steps, stepIndex, gradient, false);
				break;
			case SurfaceWireframeType3D.DotsSourcePointColored:
				result = ShowDepthColoredFieldGridDots(true, x, y, width, height, gridWidth, gridHeight);
				break;
			case SurfaceWireframeType3D.Wireframe:
			case SurfaceWireframeType3D.WireframePalettedByY:
			case SurfaceWireframeType3D.WireframePalettedByValue:
				result = ShowGridLinesTrans(x, y, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lineStyle, gradient);
				break;
			case SurfaceWireframeType3D.WireframeSourcePointColored:
				result = ShowGridLinesSurfaceWF(x, y, width, height, gridWidth, gridHeight, wireframeType, lineStyle);
				break;
			case SurfaceWireframeType3D.None:
				break;
			}
			lineStyle.Dispose();
			return result;
		}
	}
}
