// DrawWireframeLegendBoxVertical and MakeWireframeLegendBoxVerticalScale with the vertical-scale wireframe/dot
// draw-data builders: the surface legend's vertical wireframe preview of the DirectX page, which LanneRen.VerticalColorScale DrawLegendBoxVerticalScale
// calls as rbjjs (its GDI counterpart is LightningChart.LegendScaleGDI.cs).
using System;
using System.Collections.Generic;
using System.Linq;

using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesXY;
using static ElvaRo.Common.InternalExtensions.InternalExtensions;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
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
				if (surb.m_wireframeStyle != WaterfallWireframeType.None) {
					listDrawData = MakeWireframeLegendBoxVerticalScale(fLeft, fBottom, fScaleWidth, fScaleItemHeight, fXStep, fYStep,
								surb.m_lineStyleWireframe, surb.m_wireframeStyle, listPalettes,
								palette,
								fXStep, fYStep, m_bPaletteGradient, reversed);
				}
			} else if (series is IntensitySeriesBase) {
				var isob = series as IntensitySeriesBase;
				bool m_bPaletteGradient = isob.m_palette.m_type == PaletteType.Gradient;
				if (isob.m_wireframeType != SurfaceWireframeType.None) {
					listDrawData = MakeWireframeLegendBoxVerticalScale(fLeft, fBottom, fScaleWidth, fScaleItemHeight, isob.m_lineStyleWireframe, isob.m_wireframeType.To3DType(), listPalettes, palette, fXStep, fYStep, m_bPaletteGradient, reversed);
				}

			}

			if (listDrawData != null) {
				DrawData drawData = m_rd.CombineDrawData(listDrawData, false);
				m_rd.DrawWithDrawData(drawData);
				DrawData.Dispose(drawData);
			}
		}

		private List<DrawData> MakeWireframeLegendBoxVerticalScale(float fBottomLeftX, float fBottomLeftY, float fScaleWidth, float fScaleItemHeight, LineStyle lineStyle, SurfaceWireframeType3D wireFrameStyle,
			List<PaletteStep> listPalettes, int palette, float fXStep, float fYStep, bool gradient, bool reversed) {
			// A working copy is used so the series' own line style is never changed; it is
			// disposed before returning.
			LineStyle lineStyleTemp = new LineStyle(null);
			lineStyleTemp.m_color = lineStyle.m_color;
			lineStyleTemp.m_enumPattern = lineStyle.m_enumPattern;
			lineStyleTemp.m_dashStyle = LineJointMitering.Mitered;
			lineStyleTemp.m_dWidth = lineStyle.m_dWidth;

			// With palette by Y the whole preview line takes the colour of this step; the bounds
			// check guards against an index past the list.
			if (wireFrameStyle == SurfaceWireframeType3D.WireframePalettedByY && palette < listPalettes.Count) {
				lineStyleTemp.m_color = listPalettes[palette].m_color;
			}

			List<DrawData> listDrawData = null;
			switch (wireFrameStyle) {
				case SurfaceWireframeType3D.Dots:
					// Dot previews are given a rectangle whose top is the cell's top edge, and a
					// width reduced by half a step so the last column of dots stays inside the
					// cell.
					listDrawData = MakeWireframeLegendBoxFrameDDDots(false, fBottomLeftX, fBottomLeftY - fScaleItemHeight, fXStep, fYStep, fScaleWidth - (fXStep/2), fScaleItemHeight, wireFrameStyle,
						lineStyleTemp.m_color, listPalettes, palette, false, reversed);
					break;
				// Paletted dots use the gradient setting; plain dots always pass false.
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
				// No wireframe means a null list, which the caller treats as nothing to draw.
				case SurfaceWireframeType3D.None:
					break;
			}
			lineStyleTemp.Dispose();
			return listDrawData;
		}

		/// <summary>
		/// Color palette of vertical axis of Surface- and WaterfallLegendBox when in horizontal orientation.
		/// </summary>
		private List<DrawData> MakeWireframeLegendBoxVerticalScale(float fLeft, float fBottom, float fScaleWidth, float fScaleItemHeight,
			float fXStep, float fYStep, LineStyle lineStyle, WaterfallWireframeType wireFrameStyle,
			List<PaletteStep> listPalettes, int palette, float fWireframeXStep, float fWireframeYStep, bool gradient, bool reversed) {
			// Work on a private copy so the color and width changes made below and in the builders
			// never reach the caller's line style. The copy is disposed before returning.
			LineStyle lineStyle1 = new LineStyle(null);
			lineStyle1.m_color = lineStyle.m_color;
			lineStyle1.m_enumPattern = lineStyle.m_enumPattern;
			lineStyle1.m_dashStyle = LineJointMitering.Mitered;
			lineStyle1.m_dWidth = lineStyle.m_dWidth;
			// A Y-paletted waterfall wireframe takes this step's palette color. An index past the
			// end of the list keeps the copied line color.
			if (wireFrameStyle == WaterfallWireframeType.WireframePalettedByY) {
				if (palette < listPalettes.Count) {
					lineStyle1.m_color = listPalettes[palette].m_color;
				}
			}
			List<DrawData> list = null;
			// Each waterfall type maps to its matching surface type. A type not listed here
			// returns null, not an empty list.
			switch (wireFrameStyle) {
				case WaterfallWireframeType.Wireframe:
					list = MakeWireframeLegendBoxVerticalDD(fLeft, fBottom, fScaleWidth, fScaleItemHeight, fXStep, fYStep, SurfaceWireframeType3D.Wireframe,
						listPalettes, palette, lineStyle1, gradient, reversed);
					break;
				case WaterfallWireframeType.WireframePalettedByY:
					list = MakeWireframeLegendBoxVerticalDD(fLeft, fBottom, fScaleWidth, fScaleItemHeight, fXStep, fYStep, SurfaceWireframeType3D.WireframePalettedByY,
						listPalettes, palette, lineStyle1, gradient, reversed);
					break;
				case WaterfallWireframeType.WireframeSourcePointColored:
					list = MakeWireframeLegendBoxVerticalDDSourcePointColored(fLeft, fBottom, fScaleWidth, fScaleItemHeight, fXStep, fYStep, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle1);
					break;
			}
			// The builders only read the copy while building, so it can be disposed once the list
			// exists.
			lineStyle1.Dispose();
			return list;
		}



		/// <summary>
		/// Draws a grid whose color runs along X through ColorSpectrumArray. The width is split
		/// into Length - 1 equal segments, and each line blends the two spectrum colors at the ends
		/// of its segment. Example: width 100 and 6 colors give segments of 20, so x = 30 falls in
		/// segment 1 at 50 percent.
		/// </summary>
		private List<DrawData> MakeWireframeLegendBoxVerticalDDSourcePointColored(float fLeft, float fBottom, float fScaleWidth, float fScaleH,
			float fXStep, float fYStep, SurfaceWireframeType3D wireFrameStyle,
			LineStyle lineStyle) {
			List<DrawData> list = new List<DrawData>();
			ColorRD color = ColorRD.Red;
			ColorRD nextColor = ColorRD.Violet;
			PointFloat[] linePoints = new PointFloat[2];
			// Moves the scale up by one unit so the bottom line lies inside the box.
			fBottom -= 1f;
			int spectrumCount = ColorSpectrumArray.Length;
			float segmentWidth = fScaleWidth / (float) (spectrumCount - 1);
			float segmentStart = fLeft;
			int segmentIndex = 0;
			for (float lineX = fLeft; lineX < fLeft + fScaleWidth; lineX += fXStep) {
				// Step to the next segment once x passes the current segment's end. Only one step
				// is taken per x, so fXStep should not exceed the segment width.
				if (segmentStart + segmentWidth < lineX) {
					segmentStart += segmentWidth;
					segmentIndex++;
				}
				// Position inside the current segment, from 0 to 100 percent, as CalculateGradient
				// expects.
				double gradientValue = (lineX - segmentStart) / segmentWidth * 100f;
				color = ColorSpectrumArray[segmentIndex];
				nextColor = ColorSpectrumArray[segmentIndex + 1];
				linePoints[0] = new PointFloat(lineX, fBottom);
				linePoints[1] = new PointFloat(lineX, fBottom - fScaleH);
				list.Add(m_rd.MakeLineDrawData(linePoints.ToRenderingType(), true, (float) lineStyle.m_dWidth, ((LinePattern) lineStyle.m_enumPattern).ToRenderingType(), lineStyle.m_iPatternScale, ((LineAntialias) lineStyle.m_enumAntiAliasing).ToRenderingType(), color.CalculateGradient(nextColor, gradientValue).ToArgb(), lineStyle.m_dashStyle, true, false));
			}
			// The horizontal lines are split into pieces of one X step each, so every piece can
			// have its own spectrum color.
			for (float lineY = fBottom; fBottom - fScaleH < lineY; lineY -= fYStep) {
				segmentStart = fLeft;
				segmentIndex = 0;
				for (float pieceX = fLeft; pieceX < fLeft + fScaleWidth; pieceX += fXStep) {
					// The last piece is moved back so it ends exactly on the right edge instead of
					// running past it.
					if (fLeft + fScaleWidth < pieceX + fXStep) {
						pieceX = fLeft + fScaleWidth - fXStep;
					}
					if (segmentStart + segmentWidth < pieceX) {
						segmentStart += segmentWidth;
						segmentIndex++;
					}
					double gradientValue = (pieceX - segmentStart) / segmentWidth * 100f;
					color = ColorSpectrumArray[segmentIndex];
					nextColor = ColorSpectrumArray[segmentIndex + 1];
					linePoints[0] = new PointFloat(pieceX, lineY);
					linePoints[1] = new PointFloat(pieceX + fXStep, lineY);
					list.Add(m_rd.MakeLineDrawData(linePoints.ToRenderingType(), true, (float) lineStyle.m_dWidth, ((LinePattern) lineStyle.m_enumPattern).ToRenderingType(), lineStyle.m_iPatternScale, ((LineAntialias) lineStyle.m_enumAntiAliasing).ToRenderingType(), color.CalculateGradient(nextColor, gradientValue).ToArgb(), lineStyle.m_dashStyle, true, false));
				}
			}
			return list;
		}

		/// <summary>
		/// Builds one point batch for a dot grid. Each palette step is shaded from the previous
		/// step's color to its own color. Step 0 has no previous step, so it stays flat.
		/// </summary>
		private List<DrawData> MakeWireframeLegendBoxFrameDDDots(bool horizontal, float fLeft, float fTop, float fXStep, float fYStep, float fScaleWidth, float fScaleHeight, SurfaceWireframeType3D wireFrameStyle, ColorRD colorWireframeDots,
			List<PaletteStep> listPalettes, int palette, bool gradient, bool reversed) {
			List<DrawData> list = new List<DrawData>();
			// A palette index past the end of the list falls back to opaque red.
			ColorRD color = (palette < listPalettes.Count) ? new ColorRD(listPalettes[palette].m_color.Color) : new ColorRD(255, 255, 0, 0);
			ColorRD second = (1 <= palette) ? new ColorRD(listPalettes[palette - 1].m_color.Color) : color;
			// The counts are truncated and the +1 covers the edge column and row. Example: width
			// 50 and step 10 give 6 columns. Their product sizes the arrays. Max(1, ...) keeps the
			// arrays from being empty.
			float columnCount = (int) (fScaleWidth / fXStep + 1f);
			float rowCount = (int) (fScaleHeight / fYStep + 1f);
			int dotCount = (int) (System.Math.Max(1f, columnCount) * System.Math.Max(1f, rowCount));
			// Only the paletted dot types may use a gradient. All other types draw in a single
			// color.
			switch (wireFrameStyle) {
				case SurfaceWireframeType3D.DotsPalettedByY:
					break;
				case SurfaceWireframeType3D.DotsPalettedByValue:
					break;
				default:
					gradient = false;
					break;
			}
			PointFloat[] dots = new PointFloat[dotCount];
			ColorRD[] dotColors = new ColorRD[dotCount];
			ColorRD dotColor = color;
			if (wireFrameStyle == SurfaceWireframeType3D.Dots) {
				dotColor = colorWireframeDots;
			}
			double gradientStep = 0.0;
			int dotIndex = 0;
			if (horizontal) {
				// Columns run from the far edge down to 0 inclusive, which is width/step + 1
				// columns, matching the count above. For a horizontal scale the gradient advances
				// per column.
				for (float dotX = fScaleWidth; 0f <= dotX; dotX -= fXStep) {
					if (gradient) {
						// gradientStep counts the columns already drawn, so the percent climbs in steps of
						// 100 / column count.
						double percent = 100.0 * gradientStep / (double) columnCount;
						dotColor = second.CalculateGradient(color, percent);
						gradientStep += 1.0;
					}
					for (float dotY = 0f; dotY < fScaleHeight; dotY += fYStep) {
						dotColors[dotIndex] = dotColor;
						dots[dotIndex++] = new PointFloat(fLeft + dotX + fXStep / 2f, fTop + dotY + fYStep / 2f);
					}
				}
			} else if (reversed) {
				// Reversed scales fill rows from the top down, so the gradient runs the opposite
				// way to the default branch below.
				for (float rowY = 0f; rowY < fScaleHeight; rowY += fYStep) {
					if (gradient) {
						double percent = 100.0 * gradientStep / (double) rowCount;
						dotColor = second.CalculateGradient(color, percent);
						gradientStep += 1.0;
					}
					for (float columnX = 0f; columnX < fScaleWidth; columnX += fXStep) {
						dotColors[dotIndex] = dotColor;
						dots[dotIndex++] = new PointFloat(fLeft + columnX + fXStep / 2f, fTop + rowY + fYStep / 2f);
					}
				}
			} else {
				// Rows start at the bottom, and the loop stops once half a step would fall below
				// the top.
				for (float rowTop = fScaleHeight; 0f < rowTop - fYStep / 2f; rowTop -= fYStep) {
					if (gradient) {
						double percent = 100.0 * gradientStep / (double) rowCount;
						dotColor = second.CalculateGradient(color, percent);
						gradientStep += 1.0;
					}
					for (float dotColumnX = 0f; dotColumnX < fScaleWidth; dotColumnX += fXStep) {
						dotColors[dotIndex] = dotColor;
						dots[dotIndex++] = new PointFloat(fLeft + dotColumnX + fXStep / 2f, fTop + rowTop - fYStep / 2f);
					}
				}
			}
			list.Add(m_rd.MakePointDrawData(dots.ToRenderingType(), dotColors));
			return list;
		}

		/// <summary>
		/// A dot grid colored by ColorSpectrumArray. The spectrum is spread over the height for a
		/// horizontal scale and over the width otherwise. The segment math matches the line
		/// versions.
		/// </summary>
		private List<DrawData> MakeWireframeLegendBoxDDDotsSourcePointColored(bool horizontal, float fLeft, float fTop, float fScaleWidth, float fScaleHeight, float fXStep, float fYStep) {
			List<DrawData> list = new List<DrawData>();
			ColorRD color = ColorRD.Red;
			ColorRD second = ColorRD.Violet;
			float columnCount = (int) (fScaleWidth / fXStep + 1f);
			float rowCount = (int) (fScaleHeight / fYStep + 1f);
			int dotCount = (int) (System.Math.Max(1f, columnCount) * System.Math.Max(1f, rowCount));
			PointFloat[] dots = new PointFloat[dotCount];
			ColorRD[] dotColors = new ColorRD[dotCount];
			int dotIndex = 0;
			int spectrumCount = ColorSpectrumArray.Length;
			if (horizontal) {
				float segmentHeight = fScaleHeight / (float) (spectrumCount - 1);
				for (float dotX = 0f; dotX < fScaleWidth; dotX += fXStep) {
					float segmentStart = 0f;
					int segmentIndex = 0;
					// Rows stop half a step short so the dot centres, offset by half a step, stay
					// inside the scale.
					for (float dotY = 0f; dotY < fScaleHeight - fYStep / 2f; dotY += fYStep) {
						if (segmentStart + segmentHeight < dotY) {
							segmentStart += segmentHeight;
							segmentIndex++;
						}
						double percent = (dotY - segmentStart) / segmentHeight * 100f;
						color = ColorSpectrumArray[segmentIndex];
						second = ColorSpectrumArray[segmentIndex + 1];
						dotColors[dotIndex] = color.CalculateGradient(second, percent);
						dots[dotIndex++] = new PointFloat(fLeft + dotX + fXStep / 2f, fTop + dotY + fYStep / 2f);
					}
				}
			} else {
				float segmentWidth = fScaleWidth / (float) (spectrumCount - 1);
				for (float rowTop = fScaleHeight; 0f < rowTop - fYStep / 2f; rowTop -= fYStep) {
					float columnSegmentStart = 0f;
					int columnSegmentIndex = 0;
					for (float columnX = 0f; columnX < fScaleWidth; columnX += fXStep) {
						if (columnSegmentStart + segmentWidth < columnX) {
							columnSegmentStart += segmentWidth;
							columnSegmentIndex++;
						}
						double percent = (columnX - columnSegmentStart) / segmentWidth * 100f;
						color = ColorSpectrumArray[columnSegmentIndex];
						second = ColorSpectrumArray[columnSegmentIndex + 1];
						dotColors[dotIndex] = color.CalculateGradient(second, percent);
						dots[dotIndex++] = new PointFloat(fLeft + columnX + fXStep / 2f, fTop + rowTop - fYStep / 2f);
					}
				}
			}
			list.Add(m_rd.MakePointDrawData(dots.ToRenderingType(), dotColors));
			return list;
		}

		/// <summary>
		/// A vertical-line grid for one palette step. With gradient set, each vertical line is cut
		/// into pieces of one Y step so the color can move from the previous step to this one.
		/// </summary>
		private List<DrawData> MakeWireframeLegendBoxVerticalDD(float fLeft, float fBottom, float fScaleWidth, float fScaleH,
			float fXStep, float fYStep, SurfaceWireframeType3D wireFrameStyle,
			List<PaletteStep> listPalettes, int palette, LineStyle lineStyle,
			bool gradient, bool reversed) {
			List<DrawData> list = new List<DrawData>();
			ColorRD color = (listPalettes.Count <= palette) ? ColorRD.Red : listPalettes[palette].m_color;
			ColorRD second = (1 <= palette) ? listPalettes[palette - 1].m_color : color;
			double gradientStep = 0.0;
			// Used as the gradient divisor. Example: height 40 and step 10 give 4, so the pieces
			// get 0, 25, 50 and 75 percent.
			double stepCount = fScaleH / fYStep;
			switch (wireFrameStyle) {
				case SurfaceWireframeType3D.Wireframe:
					gradient = false;
					// Plain wireframe ignores the palette and the gradient and uses the line
					// color.
					color = lineStyle.m_color;
					break;
				case SurfaceWireframeType3D.WireframePalettedByY:
				case SurfaceWireframeType3D.WireframePalettedByValue:
					// This writes into the style passed in. Callers hand in a copy.
					lineStyle.m_color = color;
					// A reversed scale swaps the ends, so the gradient runs from this step's color
					// to the previous one.
					if (reversed) {
						ColorRD colorRD = color;
						color = second;
						second = colorRD;
					}
					break;
			}
			PointFloat[] linePoints = new PointFloat[2];
			fBottom -= 1f;
			// Save the original Y step. The gradient branch may shrink fYStep, and the horizontal
			// lines below need the original value.
			float savedYStep = fYStep;
			for (float lineX = fLeft; lineX < fLeft + fScaleWidth; lineX += fXStep) {
				if (gradient) {
					gradientStep = 0.0;
					// A scale shorter than one step is drawn as a single piece.
					if (fScaleH < fYStep) {
						fYStep = fScaleH;
					}
					bool moreSegments = true;
					for (float lineY = fBottom; fBottom - fScaleH < lineY & moreSegments; lineY -= fYStep) {
						// The last piece is moved so it ends exactly on the top edge. The moreSegments
						// then ends the loop after this piece.
						if (lineY - fYStep < fBottom - fScaleH) {
							lineY = fBottom - fScaleH + fYStep;
							moreSegments = false;
						}
						  double percent = 100.0 * gradientStep / stepCount;
						linePoints[0] = new PointFloat(lineX, lineY);
						linePoints[1] = new PointFloat(lineX, lineY - fYStep);
						list.Add(m_rd.MakeLineDrawData(linePoints.ToRenderingType(), true, (float) lineStyle.m_dWidth, ((LinePattern) lineStyle.m_enumPattern).ToRenderingType(), lineStyle.m_iPatternScale, ((LineAntialias) lineStyle.m_enumAntiAliasing).ToRenderingType(), second.CalculateGradient(color, percent).ToArgb(), lineStyle.m_dashStyle, true, false));
						gradientStep += 1.0;
					}
				} else {
					linePoints[0] = new PointFloat(lineX, fBottom);
					linePoints[1] = new PointFloat(lineX, fBottom - fScaleH);
					list.Add(m_rd.MakeLineDrawData(linePoints.ToRenderingType(), true, (float) lineStyle.m_dWidth, ((LinePattern) lineStyle.m_enumPattern).ToRenderingType(), lineStyle.m_iPatternScale, ((LineAntialias) lineStyle.m_enumAntiAliasing).ToRenderingType(), lineStyle.m_color.ToArgb(), lineStyle.m_dashStyle, true, false));
				}
			}
			gradientStep = 0.0;
			// Restore the Y step so the horizontal lines keep their original spacing.
			fYStep = savedYStep;
			for (float lineY = fBottom; fBottom - fScaleH < lineY; lineY -= fYStep) {
				linePoints[0] = new PointFloat(fLeft, lineY);
				linePoints[1] = new PointFloat(fLeft + fScaleWidth, lineY);
				if (gradient) {
					  double percent = 100.0 * gradientStep / stepCount;
					list.Add(m_rd.MakeLineDrawData(linePoints.ToRenderingType(), true, (float) lineStyle.m_dWidth, ((LinePattern) lineStyle.m_enumPattern).ToRenderingType(), lineStyle.m_iPatternScale, ((LineAntialias) lineStyle.m_enumAntiAliasing).ToRenderingType(), second.CalculateGradient(color, percent).ToArgb(), lineStyle.m_dashStyle, true, false));
					gradientStep += 1.0;
				} else {
					list.Add(m_rd.MakeLineDrawData(linePoints.ToRenderingType(), true, (float) lineStyle.m_dWidth, ((LinePattern) lineStyle.m_enumPattern).ToRenderingType(), lineStyle.m_iPatternScale, ((LineAntialias) lineStyle.m_enumAntiAliasing).ToRenderingType(), lineStyle.m_color.ToArgb(), lineStyle.m_dashStyle, true, false));
				}
			}
			return list;
		}
    }
}
