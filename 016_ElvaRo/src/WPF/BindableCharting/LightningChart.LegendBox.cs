/*
 * Draws the color-scale parts of a legend box for surface, waterfall and intensity series, along
 * with their wireframe overlays, visibility checkboxes and category texts.
 * DrawLegendBoxHorizontalScale walks the sorted palette steps from left to right. It gives each
 * step a pixel width in proportion to its value range, then draws that step's fill, a wireframe
 * clipped to the step and a separator. Value labels are queued in listBatchTexts, and their
 * measured rectangles in listItemTexts are used to keep labels from overlapping. The wireframe
 * helpers pick a builder by the concrete series type and merge the resulting DrawData into one
 * draw call. Whenever a helper changes the renderer's clip rectangle, it restores the previous one
 * afterwards.
 */
using IntensitySeriesXYWireframeType = ElvaRo.RenderingDefinitions.SurfaceWireframeType; // IntensitySeriesBase.m_wireframeType's type
using WaterfallWireframeType3D = ElvaRo.WPF.BindableCharting.WaterfallWireframeType; // WaterfallSeries3D.m_wireframeStyle's type
using SurfaceContourLineType3D = ElvaRo.WPF.BindableCharting.ContourLineType3D; // the surface series' contour type (None = no lines)
using ContourLineStyle3D = ElvaRo.WPF.BindableCharting.WaterfallContourLineType; // WaterfallSeries3D.m_contourLineStyle's type
using System.ComponentModel;
using System.Windows.Ink;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xaml;
using System.Xml.Serialization;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ColorD = ElvaRo.RenderingDefinitions.ColorRD;

namespace ElvaRo.WPF.BindableCharting 
{
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		
		#region Legend box constants

		/// <summary>
		/// Gap in pixels between the scale and its value labels; a method that takes a ciSpace
		/// parameter uses that parameter and not this constant.
		/// </summary>
		private const int ciSpace = 4;

		#endregion Legend box constants
		
		#region Legend box

		/// <summary>
		/// Draws the color scale from the palette minimum on the left to the last step's maximum on
		/// the right, with a border around it. Each step's width is the integer part of its
		/// proportional share, and the dropped fractions are carried forward so the widths add up
		/// to about the available width.
		/// </summary>
		private void DrawLegendBoxHorizontalScale(int iX, int iY, int ciSpace, object series, double contourLineWidth, ColorD colorTone, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt pointScaleBoxStartOffset, List<TextWithDimensions> listItemTexts, List<BatchTextDrawItem> listBatchTexts) 
		{
			// layout surface
			LegendBoxSurfaces lbaseSurface = GetLegendBoxSurface(legendBox);
			
			// Starting value only; the series checks below replace it with zero when the series
			// draws no contour lines, so no separator space is reserved.
			float fContourLineWidth = (float)contourLineWidth;
			
			float fScaleBorderWidth = lbaseSurface.m_iScaleBorderWidth;
			float fScaleSizeDim1 = lbaseSurface.m_iScaleSizeDim1;
			float fScaleSizeDim2 = lbaseSurface.m_iScaleSizeDim2;
			float fLeft = (float)(pointScaleBoxStartOffset.X + fScaleBorderWidth);
			float fTop = (float)(pointScaleBoxStartOffset.Y + fScaleBorderWidth);
			ColorD colorText = legendBox.m_colorSeriesValue;
			SharedFont fontValues = legendBox.m_fontValueText;
			// grid model for rendering surface wireframe
			SizeDoubleXY sizeXY = lbaseSurface.m_sizeGrid;

			float fGridLeft = iX + fLeft;
			float fGridTop = iY + fTop;

			if (series is WaterfallSeries3D) {
				fContourLineWidth = (float)(((WaterfallSeries3D)series).m_contourLineStyle == ContourLineStyle3D.None ? 0 : contourLineWidth);
			} else if (series is SurfaceGridSeries3D) {
				fContourLineWidth = (float)(((SurfaceGridSeries3D)series).m_contourLineType == SurfaceContourLineType3D.None ? 0 : contourLineWidth);
			} else if (series is SurfaceMeshSeries3D) {
				fContourLineWidth = (float)(((SurfaceMeshSeries3D)series).m_contourLineType == SurfaceContourLineType3D.None ? 0 : contourLineWidth);
			}else if (series is IntensitySeriesBase){
				fContourLineWidth = (float)(((IntensitySeriesBase)series).m_contourLineType == ElvaRo.RenderingDefinitions.ContourLineTypeXY.None ? 0 : contourLineWidth);
			}

			// Rounds to the nearest whole pixel, so 1.6 becomes 2 and 0.4 becomes 0; a width of 0
			// turns off every separator drawn below.
			fContourLineWidth = (int)(fContourLineWidth + 0.5f);
			int iPaletteStepCnt = (palette.m_listSteps != null) ? palette.m_listSteps.Count : 0;
			// The sorted lists are rebuilt whenever either is missing or its count no longer
			// matches m_listSteps, so any change in the number of steps is picked up before
			// drawing.
			if (palette.m_listSortedScaledPaletteSteps == null || palette.m_listSortedScaledPaletteSteps.Count != iPaletteStepCnt ||
				palette.m_listSortedPaletteStepsForLegendBox == null || palette.m_listSortedPaletteStepsForLegendBox.Count != iPaletteStepCnt) {
				palette.UpdateSortedScaledPalette();
			}

			List<PaletteStep> listPalettes = palette.m_listSortedPaletteStepsForLegendBox;
			int iPalettes = listPalettes.Count;
			// With no sorted steps there is nothing to scale or label.
			if (iPalettes < 1) {
				return;
			}

			// These defaults (one unit across the full scale width) apply only when the palette
			// has no steps.
			double dScaleUnits = 1;
			double dScaleUnitPixels = lbaseSurface.m_iScaleSizeDim1;
			double dValueRange = 1;
			if (palette.m_listSteps != null && 0 < palette.m_listSteps.Count) {
				// Total span runs from the palette minimum to the last step's maximum, and one
				// separator width per step is taken from the pixels. Example: 200 px, 4 steps and
				// a 2 px contour leave 192 px; for a span of 0..100 that is 1.92 px per unit.
				dScaleUnits = listPalettes[iPalettes - 1].m_dMaxValue - palette.m_dMinValue;
				dScaleUnitPixels -= iPalettes * fContourLineWidth;
				dValueRange = Math.Abs(listPalettes[0].m_dMaxValue - palette.m_dMinValue);
			}
			string strScaleValue = "";
			RectangleRD rectScaleText = RectangleRD.Empty;
			// When separators use up all of the width there is no room for the steps, so nothing
			// is drawn.
			if (dScaleUnitPixels <= 0) {
				return;
			}
			// Width of the first step; the integer part is drawn and the fraction is kept in
			// dList. Example: first step 0..30 with 192 px for 0..100 gives 57.6, so 57 px are
			// drawn and 0.6 is carried.
			double dList = dScaleUnitPixels * dValueRange / dScaleUnits;
			float fList = (int)dList;
			dList -= fList;

			
			// draw from 1st 
			RectangleRD rectScale = new RectangleRD(fGridLeft, fGridTop, fList, fScaleSizeDim2);

			// Fill for step 0; the same object is reused for separators and is disposed before the
			// next step gets its own fill.
			var colorFill = GetSeriesFillForLegendBoxItem(fillStyle, palette, listPalettes, colorTone, 0, true, false);
			
			
			// Grid cell size used to space the wireframe pattern inside each step.
			float fxStep = (float)sizeXY.Width;
			float fyStep = (float)sizeXY.Height;

			RectangleRD rectClip = rectScale;

			// The clip rectangle is passed by reference and may be reduced to the legend box
			// client area; fill and wireframe are drawn only when it returns true.
			if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectClip)) {
				DrawLegendBoxHorizontalScaleFill(fillStyle, rectScale, colorFill, rectClip);

				// The wireframe is clipped to the step's visible area so it cannot spill into
				// neighbouring steps; the previous clip is restored right after.
				RectangleRD rectPrevClip = m_rd.GetClipRect();
				m_rd.SetClipRect(rectClip);

				DrawWireframeLegendBoxHorizontal(series, fGridLeft, fGridTop, fxStep, fyStep, fList, fScaleSizeDim2, listPalettes, 0);
				m_rd.SetClipRect(rectPrevClip);
			}

			//Draw separator
			if (0 < fContourLineWidth) {
				// The separator sits right after the first step, with its position snapped to
				// whole pixels, and uses a solid color picked for step 0.
				rectScale = new RectangleRD((float)(int)(fGridLeft + fList), (float)(int)fGridTop, fContourLineWidth, fScaleSizeDim2);
				colorFill.m_color = GetLegendBoxSurfaceSeparatorColor(series, listPalettes, 0);
				colorFill.m_enumGradientFillType = GradientFill.Solid;
				colorFill.m_enumStyle = RectFillStyle.ColorOnly;
				RectangleRD rectFill = new RectangleRD(rectScale.X, rectScale.Y, rectScale.Width, rectScale.Height);
				if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectFill)) {
					DrawRectFill(rectScale, colorFill, true, rectFill);
				}
			}

			// draw min legend text
			int iOffset = lbaseSurface.m_iScaleBorderWidth * 2;
			// Index -1 is passed for the label at the start of the scale.
			strScaleValue = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, -1);
			
			float posX = 0;
			float posY = 0;
			if (!string.IsNullOrEmpty(strScaleValue)) {
				rectScaleText = m_measureString(strScaleValue, fontValues);
				// draw below the scale from start
				posX = iX + fLeft - rectScaleText.Width / 2;
				posY = iY + pointScaleBoxStartOffset.Y + ciSpace + fScaleSizeDim2 + iOffset;
				rectScaleText.Location = (new PointFloat((int)posX, (int)posY)).ToRenderingType();
				// The text rectangle is recorded in listItemTexts so later labels can test against
				// it, and the batch item is given a reference to that entry's measured rectangle.
				if (palette.m_bShowMinValueLegendLabel) {
					listItemTexts.Add(new TextWithDimensions(strScaleValue, rectScaleText));
					listBatchTexts.Add(new BatchTextDrawItem(lbaseSurface, null, strScaleValue, (new PointFloat(posX, posY)).ToRenderingType(), fontValues, colorText,
										Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0,
										ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
				}
			}

			// Moves the left edge past the step just drawn and its separator.
			fLeft += (fList + fContourLineWidth);

			// and following
			for (int i = 1; i < iPalettes; ++i) {
				// Each later step's value range is the difference between its maximum and the
				// previous step's maximum.
				dValueRange = listPalettes[i].m_dMaxValue - listPalettes[i - 1].m_dMaxValue;
				double dItemList = dValueRange * dScaleUnitPixels / dScaleUnits;
				fList = (int)dItemList;
				dItemList -= fList;
				dList += dItemList;
				// Once the carried fractions reach a whole pixel, this step gets one extra pixel.
				// Example: 0.6 carried plus 0.6 now gives 1.2, so this step grows by 1 and 0.2
				// stays carried; this stops truncation from steadily shrinking the scale.
				if (1 <= dList) {
					fList++;
					dList--;
				}

				rectScale = new RectangleRD(iX + fLeft, iY + fTop, fList, fScaleSizeDim2);
				
				// Releases the previous step's fill before a new one is created for step i.
				if (colorFill != null) {
					colorFill.Dispose();
				}
				
				colorFill = GetSeriesFillForLegendBoxItem(fillStyle, palette, listPalettes, colorTone, i, true, false);

				rectClip = rectScale;
				if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectClip)) {
					DrawLegendBoxHorizontalScaleFill(fillStyle, rectScale, colorFill, rectClip);

					RectangleRD rectPrevClip = m_rd.GetClipRect();
					m_rd.SetClipRect(rectClip);
					DrawWireframeLegendBoxHorizontal(series, iX + fLeft, iY + fTop, fxStep, fyStep, fList, fScaleSizeDim2, listPalettes, i);
					m_rd.SetClipRect(rectPrevClip);
				}

				// add value on the scale
				strScaleValue = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, i - 1);

				rectScaleText = m_measureString(strScaleValue, fontValues);
				posX = iX + fLeft - rectScaleText.Width / 2;
				posY = iY + pointScaleBoxStartOffset.Y + ciSpace + fScaleSizeDim2 + iOffset;
				rectScaleText.Location = (new PointFloat((int)posX, (int)posY)).ToRenderingType();
				// and list only intersect free legend box item texts as those matter otherwise overlapping of scale labels is not an issue
				if (i < iPalettes - 1 && !Intersect(listItemTexts, rectScaleText)) {
					if (listPalettes[i - 1].m_bShowLegendLabel) {
						listItemTexts.Add(new TextWithDimensions(strScaleValue, rectScaleText));
						listBatchTexts.Add(new BatchTextDrawItem(lbaseSurface, null, strScaleValue, (new PointFloat(posX, posY)).ToRenderingType(), fontValues, colorText,
											Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0,
											ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
					}

				} else if (i == iPalettes - 1) {
					// draw the last item only if its text will not intersect
					string strScaleString = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, iPalettes - 1);
					
					// On the last step, the maximum label is measured at the scale's right end,
					// and the final boundary label is queued only if it overlaps neither earlier
					// texts nor that maximum label.
					RectangleRD rect1 = m_measureString(strScaleString, fontValues);
					rect1.Location = (new PointFloat((int)(posX + fList + fContourLineWidth), (int)posY)).ToRenderingType();
					if (listPalettes[i - 1].m_bShowLegendLabel && !Intersect(listItemTexts, rectScaleText))
					{
						if (!Intersect(new List<TextWithDimensions>() { new TextWithDimensions(strScaleValue, rectScaleText) }, rect1))
						{
							listItemTexts.Add(new TextWithDimensions(strScaleValue, rectScaleText));
							listBatchTexts.Add(new BatchTextDrawItem(lbaseSurface, null, strScaleValue, (new PointFloat(posX, posY)).ToRenderingType(), fontValues, colorText,
												Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0,
												ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
						}
					}
				}

				// Separators follow inner steps only; the one after the final step is drawn after
				// the loop.
				if (0 < fContourLineWidth && i < iPalettes - 1) {
					rectScale = new RectangleRD((float)(int)(iX + fLeft + fList), (float)(int)(iY + fTop), fContourLineWidth, fScaleSizeDim2);
					// let's have separators visible
					colorFill.m_color = GetLegendBoxSurfaceSeparatorColor(series, listPalettes, i);

					colorFill.m_enumStyle = RectFillStyle.ColorOnly;
					colorFill.m_enumGradientFillType = GradientFill.Solid;
					RectangleRD rectFill = new RectangleRD(rectScale.X, rectScale.Y, rectScale.Width, rectScale.Height);
					if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectFill)) {
						DrawRectFill(rectScale, colorFill, true, rectFill);
					}
				}

				fLeft += (fList + fContourLineWidth);
			}
			// Draw the last separator
			if (0 < fContourLineWidth && 0 < iPalettes) {
				// After the loop fLeft lies one separator width past the last step, so stepping
				// back by that width puts this separator right after it.
				rectScale = new RectangleRD((float)(int)(iX + fLeft - fContourLineWidth), (float)(int)(iY + fTop), fContourLineWidth, fScaleSizeDim2);
				// let's have separators visible
				colorFill.m_color = GetLegendBoxSurfaceSeparatorColor(series, listPalettes, iPalettes - 1);
				
				colorFill.m_enumStyle = RectFillStyle.ColorOnly;
				colorFill.m_enumGradientFillType = GradientFill.Solid;
				RectangleRD rectFill = new RectangleRD(rectScale.X, rectScale.Y, rectScale.Width, rectScale.Height);
				if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectFill)) {
					DrawRectFill(rectScale, colorFill, true, rectFill);
				}
			}

			// The maximum label is always queued when its step allows it, even if it overlaps. The
			// checks below then remove the earlier labels it covers.
			if (listPalettes[iPalettes - 1].m_bShowLegendLabel) {
				strScaleValue = LegendBoxLayoutCalculator.FormatLegendBoxScaleValue(series, palette, iPalettes - 1);
		
				rectScaleText = m_measureString(strScaleValue, fontValues);
				listItemTexts.Add(new TextWithDimensions(strScaleValue, RectangleRD.Empty));
				int x = (int)(iX + fLeft - rectScaleText.Width / 2);
				int y = (int)(iY + pointScaleBoxStartOffset.Y + ciSpace + fScaleSizeDim2 + iOffset);
				listBatchTexts.Add(new BatchTextDrawItem(lbaseSurface, null, strScaleValue, (new PointFloat(x, y)).ToRenderingType(), fontValues, colorText,
											Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0,
											ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
				// let's test whether last item == max value overlaps other text
				RectangleRD rectTestText = rectScaleText;
				// The measured rectangle is moved to the label's drawing position so it can be
				// compared with the queued texts' measured rectangles.
				rectTestText.X += x;
				rectTestText.Y += y;
				// Walks backwards from the text queued just before the maximum label, removing
				// each one that overlaps it and stopping at the first one that does not. When the
				// overlapping text is the first in the queue, index 1 is removed instead, so the
				// first queued text is kept.
				for (int i = listBatchTexts.Count - 2; 0 <= i; --i) {
					RectangleRD rectScaleItemText = listBatchTexts[i].m_rectFTextMeasured;
					if (rectTestText.IntersectsWith(rectScaleItemText)) {
						// last shall overwrite previous one
						if (i == 0) {
							listBatchTexts.RemoveAt(i + 1);
							listItemTexts.RemoveAt(i + 1);
						} else {
							listBatchTexts.RemoveAt(i);
							listItemTexts.RemoveAt(i);
						}
					} else {
						break;
					}
				}
			}

			// Right and bottom edges of the border line, half a border width outside the drawn
			// steps.
			float fPixelXMax = iX + fLeft + fScaleBorderWidth / 2;
			float fPixelYMax = fGridTop + fScaleSizeDim2 + fScaleBorderWidth / 2;

			fLeft = fGridLeft - fScaleBorderWidth / 2;
			fTop = fGridTop - fScaleBorderWidth / 2;

			// Clip area covers the full scale size plus one border width on each side, so the
			// border is not cut off.
			rectScale = new RectangleRD(fGridLeft - fScaleBorderWidth, fGridTop - fScaleBorderWidth, fScaleSizeDim1 + fScaleBorderWidth * 2, fScaleSizeDim2 + fScaleBorderWidth * 2);
			if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectScale)) {
				RectangleRD rectPrevClip = m_rd.GetClipRect();
				// The top and bottom segments reach half a border width past the corners, so the
				// corners are fully covered when drawn with mitered joints.
				DrawData drawData = m_rd.MakeLineDrawData((new PointFloat[] {
				new PointFloat(fLeft - fScaleBorderWidth / 2, fTop),
				new PointFloat(fPixelXMax + fScaleBorderWidth / 2, fTop),
				new PointFloat(fPixelXMax, fTop),
				new PointFloat(fPixelXMax, fPixelYMax),
				new PointFloat(fLeft - fScaleBorderWidth / 2, fPixelYMax),
				new PointFloat(fPixelXMax + fScaleBorderWidth / 2, fPixelYMax),
				new PointFloat(fLeft, fPixelYMax),
				new PointFloat(fLeft, fTop)}).ToRenderingType(), true, fScaleBorderWidth, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), lbaseSurface.m_scaleBorderColor.ToArgb(), LineJointMitering.Mitered, true, false);
				m_rd.SetClipRect(rectScale);
				m_rd.DrawWithDrawData(drawData);
				DrawData.Dispose(drawData);
				m_rd.SetClipRect(rectPrevClip);
			}

			// Releases the last fill used by the final step or separator.
			if (colorFill != null) {
				colorFill.Dispose();
			}
		}
		/// <summary>
		/// Picks the wireframe builder by concrete series type, using the series' wireframe setting
		/// and whether its palette is a gradient. Nothing is drawn when the wireframe is None or
		/// the series is not one of these four types.
		/// </summary>
		private void DrawWireframeLegendBoxHorizontal(object series, float fLeft, float fTop, float fXStep, float fYStep, float fScaleItemWidth, float fScaleHeight, List<PaletteStep> listPalettes, int iStep) {
			List<DrawData> listDrawData = null;
			if (series is SurfaceGridSeries3D) {
				var surb = series as SurfaceGridSeries3D;
				bool m_bPaletteGradient = surb.m_palette.m_type == PaletteType.Gradient;
				if (surb.m_wireframeType != SurfaceWireframeType3D.None) {
					listDrawData = MakeWireframeLegendBoxHorizontalScale(fLeft, fTop, fScaleItemWidth, fScaleHeight, fXStep, fYStep, surb.m_lineStyleWireframe, surb.m_wireframeType, listPalettes, iStep, m_bPaletteGradient);
				}
			} else if (series is SurfaceMeshSeries3D) {
				var sume = series as SurfaceMeshSeries3D;
				bool m_bPaletteGradient2 = sume.m_palette.m_type == PaletteType.Gradient;
				if (sume.m_wireframeType != SurfaceWireframeType3D.None) {
					listDrawData = MakeWireframeLegendBoxHorizontalScale(fLeft, fTop, fScaleItemWidth, fScaleHeight, fXStep, fYStep, sume.m_lineStyleWireframe, sume.m_wireframeType, listPalettes, iStep, m_bPaletteGradient2);
				}
			} else if (series is WaterfallSeries3D) {
				var wfs = series as WaterfallSeries3D;
				bool m_bPaletteGradient3 = wfs.m_palette.m_type == PaletteType.Gradient;
				if (wfs.m_wireframeStyle != WaterfallWireframeType3D.None) {
					listDrawData = MakeWireframeLegendBoxHorizontalScale(fLeft, fTop, fScaleItemWidth, fScaleHeight, fXStep, fYStep, wfs.m_lineStyleWireframe, wfs.m_wireframeStyle, listPalettes, iStep, m_bPaletteGradient3);
				}
			} else if (series is IntensitySeriesBase) {
				var isob = series as IntensitySeriesBase;
				bool m_bPaletteGradient4 = isob.m_palette.m_type == PaletteType.Gradient;
				if (isob.m_wireframeType != IntensitySeriesXYWireframeType.None) {
					// The intensity series' wireframe enum is converted with To3DType so the same
					// builder can be used.
					listDrawData = MakeWireframeLegendBoxHorizontalScale(fLeft, fTop, fScaleItemWidth, fScaleHeight, fXStep, fYStep, isob.m_lineStyleWireframe, isob.m_wireframeType.To3DType(), listPalettes, iStep, m_bPaletteGradient4);
				}

			}
			// All pieces are merged into one DrawData, drawn once and then disposed.
			if (listDrawData != null) {
				DrawData drawData = m_rd.CombineDrawData(listDrawData, false);
				m_rd.DrawWithDrawData(drawData);
				DrawData.Dispose(drawData);
			}
		}

		/// <summary>
		/// Returns true as soon as any recorded measured rectangle intersects rectValue; an empty
		/// list gives false.
		/// </summary>
		private bool Intersect(List<TextWithDimensions> listItemTexts, RectangleRD rectValue) {
			foreach (var item in listItemTexts) {
				if (item.m_rectTextMeasured.IntersectsWith(rectValue)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Vertical version of the wireframe dispatch: positions are measured from the step's
		/// bottom-left corner, and the palette index and the reversed flag are passed on to the
		/// builder.
		/// </summary>
		private void DrawWireframeLegendBoxVertical(object series, float fLeft, float fBottom, float fXStep, float fYStep, float fScaleWidth, float fScaleItemHeight, List<PaletteStep> listPalettes,
					int palette, bool reversed) {
			List<DrawData> listDrawData = null;
			if (series is SurfaceGridSeries3D) {
				SurfaceGridSeries3D surb = series as SurfaceGridSeries3D;
				bool m_bPaletteGradient = surb.m_palette.m_type == PaletteType.Gradient;
				if (surb.m_wireframeType != SurfaceWireframeType3D.None) {
					listDrawData = MakeWireframeLegendBoxVerticalScale(fLeft, fBottom, fScaleWidth, fScaleItemHeight, surb.m_lineStyleWireframe, surb.m_wireframeType, listPalettes, palette, fXStep, fYStep, m_bPaletteGradient, reversed);
				}
			} else if (series is SurfaceMeshSeries3D) {
				var surb = series as SurfaceMeshSeries3D;
				bool m_bPaletteGradient = surb.m_palette.m_type == PaletteType.Gradient;
				if (surb.m_wireframeType != SurfaceWireframeType3D.None) {
					listDrawData = MakeWireframeLegendBoxVerticalScale(fLeft, fBottom, fScaleWidth, fScaleItemHeight, surb.m_lineStyleWireframe, surb.m_wireframeType, listPalettes, palette, fXStep, fYStep, m_bPaletteGradient, reversed);
				}
			} else if (series is WaterfallSeries3D) {
				var surb = series as WaterfallSeries3D;
				bool m_bPaletteGradient = surb.m_palette.m_type == PaletteType.Gradient;
				if (surb.m_wireframeStyle != WaterfallWireframeType3D.None) {
					listDrawData = MakeWireframeLegendBoxVerticalScale(fLeft, fBottom, fScaleWidth, fScaleItemHeight, fXStep, fYStep,
								surb.m_lineStyleWireframe, surb.m_wireframeStyle, listPalettes,
								palette,
								fXStep, fYStep, m_bPaletteGradient, reversed);
				}
			} else if (series is IntensitySeriesBase) {
				var isob = series as IntensitySeriesBase;
				bool m_bPaletteGradient = isob.m_palette.m_type == PaletteType.Gradient;
				if (isob.m_wireframeType != IntensitySeriesXYWireframeType.None) {
					listDrawData = MakeWireframeLegendBoxVerticalScale(fLeft, fBottom, fScaleWidth, fScaleItemHeight, isob.m_lineStyleWireframe, isob.m_wireframeType.To3DType(), listPalettes, palette, fXStep, fYStep, m_bPaletteGradient, reversed);
				}

			}

			if (listDrawData != null) {
				DrawData drawData = m_rd.CombineDrawData(listDrawData, false);
				m_rd.DrawWithDrawData(drawData);
				DrawData.Dispose(drawData);
			}
		}
		/// <summary>
		/// Draws a legend checkbox only when checkboxes are enabled. Its checked state comes from
		/// the series' m_bVisible; a PersistentSeriesRenderingIntensityLayer is always shown as
		/// checked and stores no rectangle.
		/// </summary>
		private void DrawCheckBoxForSurfaceSeriesOnLegendBox(
			object series,
			int iX, int iY, int ciSpace,
			LegendBoxBase legendBox) {
			if (legendBox.m_bShowCheckboxes) {
				bool bVisible = false;
				int iBoxX = iX;
				int iBoxY = iY;
				// Passed by reference, so after the check it may hold only the visible part, which
				// is the rectangle stored on the series.
				var rectXmark = new RectangleRD(iBoxX, iBoxY, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_iLegendBoxCheckBoxSize);
				if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectXmark)) {
					//Check visibility status of the item
					if (series is SeriesBase3D) {
						bVisible = (series as SeriesBase3D).m_bVisible;
						(series as SeriesBase3D).m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD((int)rectXmark.X, (int)rectXmark.Y, (int)rectXmark.Width, (int)rectXmark.Height);
					} else if (series is SeriesBaseXY) {
						bVisible = (series as SeriesBaseXY).m_bVisible;
						(series as SeriesBaseXY).m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD((int)rectXmark.X, (int)rectXmark.Y, (int)rectXmark.Width, (int)rectXmark.Height);
					} else if (series is RoundItemBase) {
						bVisible = ((RoundItemBase)series).m_bVisible;
						((RoundItemBase)series).m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD((int)rectXmark.X, (int)rectXmark.Y, (int)rectXmark.Width, (int)rectXmark.Height);
					} else if (series is PersistentSeriesRenderingIntensityLayer) {
						bVisible = true;
					}
					
					// Clipping to the visible part cuts a checkbox that is partly outside the
					// client area; the checkbox is still drawn at its full size and position.
					RectangleRD rectBackup = m_rd.GetClipRect();
					m_rd.SetClipRect(rectXmark);
					m_rd.DrawCheckBox(iBoxX, iBoxY, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_iLegendBoxCheckBoxBorderWidth, bVisible, legendBox.m_colorCheckBox, legendBox.m_colorCheckMark);
					m_rd.SetClipRect(rectBackup);
				} else {
					// A checkbox outside the client area gets an empty stored rectangle, so no
					// stale area from an earlier layout remains.
					if (series is SeriesBase3D) {
						(series as SeriesBase3D).m_lbMouseObject.m_rectLegendCheckBox = RectangleRD.Empty;
					} else if (series is SeriesBaseXY) {
						(series as SeriesBaseXY).m_lbMouseObject.m_rectLegendCheckBox = RectangleRD.Empty;
					} else if (series is RoundItemBase) {
						((RoundItemBase)series).m_lbMouseObject.m_rectLegendCheckBox = RectangleRD.Empty;
					}
				}
			}
		}
	

		/// <summary>
		/// Queues one category text at a grid cell in the legend box. A text that is null or empty
		/// queues nothing, and bIsItem is set to false before any check.
		/// </summary>
		private void AddCategoryText(LegendBoxBase legendBox,
			int iX, int iY, int iCol, int iRow, int iColumnW, int iRowH, int iXOffset, int iYOffset, int iBounds,
			SharedFont fontSeriesTitle, ColorD colorText, List<TextWithDimensions> listItemTexts, int iText, out bool bIsItem,
			List<BatchTextDrawItem> listBatchTexts) {
			bIsItem = false;
			if (listItemTexts[iText].m_strText == null) {
				return;
			}
			string strText = listItemTexts[iText].m_strText ?? "";
			if (string.IsNullOrEmpty(strText)) {
				return;
			}
			//Draw category strings - shortened to fit to clip region - keeping right end visible.
			int iTextX = iX + iBounds + iCol * iColumnW - iXOffset;
			int iTextY = iY + iBounds + iRow * iRowH - iYOffset;
			RectangleRD rectText = m_measureString(strText, fontSeriesTitle);
			RectangleRD rectTextDims = new RectangleRD(iTextX, iTextY, rectText.Width, rectText.Height);
			// also vertically out of the area shall be clipped out as well
			if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectTextDims)) {
				//The original string too long for the clipping rectangle - see how much can be accommodated
				if (rectTextDims.Width < rectText.Width) {
					// Shortening is needed only when clipping made the visible width smaller than
					// the measured text width.
					FitTextInRectangle(ref strText, fontSeriesTitle, m_measureString, ref rectTextDims, iTextX);
				}
				// Queued at the unclipped position, with the possibly shortened text.
				listBatchTexts.Add(new BatchTextDrawItem(legendBox, null, strText, (new PointFloat(iTextX, iTextY)).ToRenderingType(), fontSeriesTitle, colorText,
																Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref listItemTexts[iText].m_rectTextMeasured));
			}
		}

		/// <summary>
		/// Builds wireframe draw data for one vertical scale step from a copy of the line style
		/// with mitered joints, so the series' own style is not changed; the copy is disposed
		/// before returning. Returns null for None.
		/// </summary>
		private List<DrawData> MakeWireframeLegendBoxVerticalScale(float fBottomLeftX, float fBottomLeftY, float fScaleWidth, float fScaleItemHeight, LineStyle lineStyle, SurfaceWireframeType3D wireFrameStyle,
			List<PaletteStep> listPalettes, int palette, float fXStep, float fYStep, bool gradient, bool reversed) {
			LineStyle lineStyleTemp = new LineStyle(null);
			lineStyleTemp.m_color = lineStyle.m_color;
			lineStyleTemp.m_enumPattern = lineStyle.m_enumPattern;
			lineStyleTemp.m_enumJointMitering = LineJointMitering.Mitered;
			lineStyleTemp.m_dWidth = lineStyle.m_dWidth;

			// For WireframePalettedByY the line takes the step's color; a palette index out of
			// range keeps the wireframe color.
			if (wireFrameStyle == SurfaceWireframeType3D.WireframePalettedByY && palette < listPalettes.Count) {
				lineStyleTemp.m_color = listPalettes[palette].m_color;
			}

			List<DrawData> listDrawData = null;
			switch (wireFrameStyle) {
				case SurfaceWireframeType3D.Dots:
					// Dot builders get the step's top edge (bottom minus height) and a width
					// reduced by half a cell; plain Dots always passes false for the gradient
					// flag.
					listDrawData = MakeWireframeLegendBoxFrameDDDots(false, fBottomLeftX, fBottomLeftY - fScaleItemHeight, fXStep, fYStep, fScaleWidth - (fXStep/2), fScaleItemHeight, wireFrameStyle,
						lineStyleTemp.m_color, listPalettes, palette, false, reversed);
					break;
				case SurfaceWireframeType3D.DotsPalettedByY:
				case SurfaceWireframeType3D.DotsPalettedByValue:
					listDrawData = MakeWireframeLegendBoxFrameDDDots(false, fBottomLeftX, fBottomLeftY - fScaleItemHeight, fXStep, fYStep, fScaleWidth - (fXStep/2), fScaleItemHeight, wireFrameStyle,
						lineStyleTemp.m_color, listPalettes, palette, gradient, reversed);
					break;
				case SurfaceWireframeType3D.DotsSourcePointColored:
					listDrawData = MakeWireframeLegendBoxDDDotsSourcePointColored(false, fBottomLeftX, fBottomLeftY - fScaleItemHeight, fScaleWidth - (fXStep/2), fScaleItemHeight, fXStep, fYStep);
					break;
				case SurfaceWireframeType3D.Wireframe:
				case SurfaceWireframeType3D.WireframePalettedByY:
				case SurfaceWireframeType3D.WireframePalettedByValue: {
						listDrawData = MakeWireframeLegendBoxVerticalDD(fBottomLeftX, fBottomLeftY, fScaleWidth, fScaleItemHeight, fXStep, fYStep, wireFrameStyle, listPalettes, palette, lineStyleTemp, gradient, reversed);
					}
					break;
				case SurfaceWireframeType3D.WireframeSourcePointColored: {
						listDrawData = MakeWireframeLegendBoxVerticalDDSourcePointColored(fBottomLeftX, fBottomLeftY, fScaleWidth, fScaleItemHeight, fXStep, fYStep, wireFrameStyle, lineStyleTemp);
					}
					break;
				case SurfaceWireframeType3D.None:
					break;
			}
			lineStyleTemp.Dispose();
			return listDrawData;
		}
		#endregion Legend box

		
	}
}
