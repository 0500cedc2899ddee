/*
 * Draws the color-scale legend for waterfall, surface grid, surface mesh and intensity series, and
 * the wireframe or dot patterns drawn over palette cells, through the renderer in m_rdGDI. amydj
 * paints the scale as one linear-gradient rectangle whose color stops are the palette steps. It
 * also adds separator rectangles and value labels to lists owned by the caller, which draws them.
 * amydk reads a series' wireframe settings and passes them to an amydl overload, which sends the
 * work to amydn, amydm, amydo or amydp; amydk then draws the primitives they return. amydm, amydo
 * and FillScaleCellGDI read color pairs from ColorSpectrumArray at indexes band and band + 1, so
 * that array needs at least two colors.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector
    {
		/// <summary>
		/// Lays out the scale from left to right across scaleRect. Only the gradient is drawn here;
		/// separators go into separatorRects and separatorFills, and label draw items go into
		/// labels. labelAreas gathers every label rectangle so that overlapping labels are skipped.
		/// steps must hold at least one entry, because steps[0] and steps[count - 1] are read
		/// without a check.
		/// </summary>
		private void amydj(int left, int top, int labelOffset, object series, ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, double lineWidth, string valueFormat, RectangleRD scaleRect, ValueRangePalette palette, List<PaletteStep> steps, PointInt position, List<TextWithDimensions> labelAreas, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels, List<RectangleRD> separatorRects, List<Fill> separatorFills)
		{
			// The legend settings supply the scale height and the border width used to place
			// labels below the scale.
			ElvaRo.WPF.ChartingMVVM.Views.LegendBoxSurfaces settings = this.GetSurfaceScaleLegend(legendBox);
			float separatorWidth = (float)lineWidth;
			float scaleHeight = settings.m_iScaleSizeDim2;
			ColorRD textColor = legendBox.mtxfv;
			global::ElvaRo.RenderingDefinitions.SharedFont font = legendBox.m_fontValueText;
			int borderOffset = settings.m_iScaleBorderWidth * 2;
			// The separator width depends on the series type. For waterfall, grid and mesh series
			// it is lineWidth when contour lines are on and 0 when they are off. Any other type
			// keeps lineWidth.
			if (!(series is WaterfallSeries3D))
			{
				if (!(series is SurfaceGridSeries3D))
				{
					if (!(series is SurfaceMeshSeries3D))
					{
						if (series is IntensitySeriesBase)
						{
							IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
							// Intensity series ignore lineWidth. No contour lines gives 0. Contour
							// lines together with the Wireframe type give 2. Contour lines with
							// any other wireframe type give 1.
							separatorWidth = (float)(intensitySeries.m_wireframeType != SurfaceWireframeType.Wireframe || intensitySeries.m_contourLineType == ContourLineTypeXY.None ? (intensitySeries.m_contourLineType == ContourLineTypeXY.None ? 0 : 1) : 2);
							ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries.GetSurfaceMeshFillStyle(intensitySeries);
						}
					}
					else
					{
						SurfaceMeshSeries3D meshSeries = series as SurfaceMeshSeries3D;
						separatorWidth = (float)(meshSeries.m_contourLineType == ContourLineType3D.None ? 0 : lineWidth);
					}
				}
				else
				{
					SurfaceGridSeries3D gridSeries = series as SurfaceGridSeries3D;
					separatorWidth = (float)(gridSeries.m_contourLineType == ContourLineType3D.None ? 0 : lineWidth);
				}
			}
			else
			{
				WaterfallSeries3D waterfallSeries = series as WaterfallSeries3D;
				separatorWidth = (float)(waterfallSeries.m_contourLineStyle != WaterfallContourLineType.None ? lineWidth : 0);
			}
			// The gradient primitive is a single rectangle given by its top-left and bottom-right
			// corners.
			RenderPrimitive gradientShape = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Rectangles);
			PointFloat[] corners = new PointFloat[] { new PointFloat(scaleRect.Location.X, scaleRect.Location.Y), new PointFloat(scaleRect.Right, scaleRect.Bottom) };
			gradientShape.AddPoints(corners.ToRenderingType());
			int count = steps.Count;
			// An angle of 0 makes the brush run horizontally across scaleRect, from the first step
			// color to the last. TileFlipX mirrors the gradient outside the rectangle instead of
			// repeating it.
			LinearGradientBrush gradientBrush = new LinearGradientBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle(scaleRect), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(steps[0].m_color), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(steps[count - 1].m_color), 0f);
			gradientBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipX;
			ColorBlend colorBlend = new ColorBlend(count);
			float offsetX = position.X;
			float offsetY = position.Y;
			float startX = left + offsetX;
			float startY = top + offsetY;
			// Each step gets a share of the scale width that matches its share of the value range.
			// Example: palette minimum 0, step maxima 10, 30 and 100, width 200: the first step is
			// 200 * 10 / 100 = 20 wide.
			double valueRange = steps[count - 1].m_dMaxValue - palette.m_dMinValue;
			double scaleWidth = (double)scaleRect.Width;
			double stepRange = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
			float stepWidth = (float)(scaleWidth * stepRange / valueRange);
			// The first separator sits at the right edge of the first step, at startX + stepWidth.
			if (0f < separatorWidth)
			{
				RectangleRD firstSeparatorRect = new RectangleRD(startX + stepWidth, startY, separatorWidth, scaleHeight);
				Fill firstSeparatorFill = new Fill(null);
				firstSeparatorFill.m_color = GetNominalColor(series, steps, 0);
				firstSeparatorFill.m_enumGradientFillType = GradientFill.Solid;
				firstSeparatorFill.m_enumStyle = RectFillStyle.ColorOnly;
				separatorRects.Add(firstSeparatorRect);
				separatorFills.Add(firstSeparatorFill);
			}
			valueRange = steps[count - 1].m_dMaxValue - palette.m_dMinValue;
			double minValue = palette.m_dMinValue;
			for (int i = 0; i < count; i++)
			{
				colorBlend.Colors[i] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(steps[i].m_color);
				// Each color stop sits at its step maximum as a fraction of the range. In the
				// example, 30 gives 0.3, and the last step always gives 1. ColorBlend needs its
				// first position to be exactly 0, so i = 0 is forced to 0.
				colorBlend.Positions[i] = (float)((steps[i].m_dMaxValue - minValue) / valueRange);
				// The first label shows the palette minimum in valueFormat. Later labels show the
				// boundary value for step i - 1, and stepWidth becomes the width of step i.
				string text = palette.m_dMinValue.ToString(valueFormat);
				if (0 < i)
				{
					text = Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, i - 1);
					stepRange = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
					stepWidth = (float)(stepRange * scaleWidth / valueRange);
				}
				else
				{
					colorBlend.Positions[0] = 0f;
				}
				// A separator goes at the right edge of every step except the last. offsetX
				// already includes the earlier steps and their separators.
				if (0f < separatorWidth && i < count - 1)
				{
					RectangleRD separatorRect = new RectangleRD(left + offsetX + stepWidth, startY, separatorWidth, scaleHeight);
					Fill separatorFill = new Fill(null);
					separatorFill.m_color = GetNominalColor(series, steps, i);
					separatorFill.m_enumGradientFillType = GradientFill.Solid;
					separatorFill.m_enumStyle = RectFillStyle.ColorOnly;
					separatorRects.Add(separatorRect);
					separatorFills.Add(separatorFill);
				}
				// Each label is centered on the left edge of its step and placed below the scale
				// by labelOffset, the scale height and twice the border width. The overlap test
				// uses a location cut to whole pixels, while the draw item keeps the exact textX
				// and textY.
				RectangleRD textRect = this.amxcp(text, font);
				float textX = left + offsetX - textRect.Width / 2f;
				float textY = top + (float)position.Y + labelOffset + scaleHeight + borderOffset;
				textRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((float)((int)textX), (float)((int)textY));
				// A label is added only when its rectangle misses every area already in
				// labelAreas, which may also hold entries from earlier calls. At i = 0 the
				// palette's minimum-label flag decides instead of the step flag.
				if (i < count - 1 && !Intersect(labelAreas, textRect))
				{
					if ((i != 0 ? steps[i].m_bShowLegendLabel : palette.m_bShowMinValueLegendLabel))
					{
						labelAreas.Add(new TextWithDimensions(text, textRect, false));
						// The draw item takes the measured rectangle of its own labelAreas entry
						// by ref, so the entry has to be added just before it.
						global::ElvaRo.RenderingDefinitions.BatchTextDrawItem label = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(settings, null, text, new PointFloat(textX, textY).RDConv(), font, textColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0, ref labelAreas[labelAreas.Count - 1].m_rectTextMeasured)
						{
							m_rectFTextMeasured = this.amxcp(text, font)
						};
						labels.Add(label);
					}
				}
				else if (i == count - 1)
				{
					// For the last step, lastTextRect is where the maximum label would start after
					// this step and its separator. The boundary label of this step is added only
					// when the last step shows labels, the boundary label overlaps no earlier
					// area, and it does not collide with that maximum-label position.
					string lastText = Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, count - 1);
					RectangleRD lastTextRect = this.amxcp(lastText, font);
					lastTextRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((float)((int)(textX + stepWidth + separatorWidth)), (float)((int)textY));
					if ((!steps[count - 1].m_bShowLegendLabel ? false : !Intersect(labelAreas, textRect)))
					{
						if (!Intersect(new List<TextWithDimensions>(1)
						{
							new TextWithDimensions(text, textRect, false)
						}, lastTextRect))
						{
							labelAreas.Add(new TextWithDimensions(text, textRect, false));
							global::ElvaRo.RenderingDefinitions.BatchTextDrawItem lastLabel = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(settings, null, text, new PointFloat(textX, textY).RDConv(), font, textColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0, ref labelAreas[labelAreas.Count - 1].m_rectTextMeasured)
							{
								m_rectFTextMeasured = this.amxcp(text, font)
							};
							labels.Add(lastLabel);
						}
					}
				}
				// Separators push every later step to the right. The gradient itself does not
				// move, so labels drift right of their color stops by the separator widths added
				// so far.
				offsetX += stepWidth + separatorWidth;
			}
			// The maximum label is centered on the end position reached after all steps and their
			// separators. Its labelAreas entry is recorded with RectangleRD.Empty.
			if (steps[count - 1].m_bShowLegendLabel)
			{
				string maxText = Views.LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, count - 1);
				RectangleRD maxTextRect = this.amxcp(maxText, font);
				labelAreas.Add(new TextWithDimensions(maxText, RectangleRD.Empty, false));
				global::ElvaRo.RenderingDefinitions.BatchTextDrawItem maxLabel = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(settings, null, maxText, new PointFloat(left + offsetX - maxTextRect.Width / 2f, top + (float)position.Y + labelOffset + scaleHeight + borderOffset).RDConv(), font, textColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0, ref labelAreas[labelAreas.Count - 1].m_rectTextMeasured)
				{
					m_rectFTextMeasured = this.amxcp(maxText, font)
				};
				labels.Add(maxLabel);
			}
			// The color stops are set on the brush only after the loop has filled them in, and
			// then the gradient rectangle is drawn.
			gradientBrush.InterpolationColors = colorBlend;
			gradientShape.FillBrush = gradientBrush;
			this.m_rdGDI.DrawPrimitive(gradientShape, true);
		}

		/// <summary>
		/// Series types are tested in this order: surface grid, surface mesh, waterfall, intensity.
		/// Any other type, or a wireframe setting of None, draws nothing. The gradient flag is true
		/// only when the series palette type is Gradient. The intensity wireframe type is converted
		/// with To3DType so it can use the same overload as grid and mesh series.
		/// </summary>
		private void amydk(object series, float x, float y, float stepX, float stepY, float width, float height, List<PaletteStep> steps, int stepIndex)
		{
			List<RenderPrimitive> shapes = null;
			if (!(series is SurfaceGridSeries3D))
			{
				if (!(series is SurfaceMeshSeries3D))
				{
					if (series is WaterfallSeries3D)
					{
						WaterfallSeries3D waterfallSeries = series as WaterfallSeries3D;
						if (waterfallSeries.m_wireframeStyle != WaterfallWireframeType.None)
						{
							shapes = this.amydl(x, y, width, height, stepX, stepY, waterfallSeries.m_lineStyleWireframe, waterfallSeries.m_wireframeStyle, steps, stepIndex, waterfallSeries.m_palette.m_type == PaletteType.Gradient);
						}
					}
					else if (series is IntensitySeriesBase)
					{
						IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
						if (intensitySeries.m_wireframeType != SurfaceWireframeType.None)
						{
							shapes = this.amydl(x, y, width, height, stepX, stepY, intensitySeries.m_lineStyleWireframe, ElvaRo.Common.InternalExtensions.InternalExtensions.To3DType(intensitySeries.m_wireframeType), steps, stepIndex, intensitySeries.m_palette.m_type == PaletteType.Gradient);
						}
					}
				}
				else
				{
					SurfaceMeshSeries3D meshSeries = series as SurfaceMeshSeries3D;
					if (meshSeries.m_wireframeType != SurfaceWireframeType3D.None)
					{
						shapes = this.amydl(x, y, width, height, stepX, stepY, meshSeries.m_lineStyleWireframe, meshSeries.m_wireframeType, steps, stepIndex, meshSeries.m_palette.m_type == PaletteType.Gradient);
					}
				}
			}
			else
			{
				SurfaceGridSeries3D gridSeries = series as SurfaceGridSeries3D;
				if (gridSeries.m_wireframeType != SurfaceWireframeType3D.None)
				{
					shapes = this.amydl(x, y, width, height, stepX, stepY, gridSeries.m_lineStyleWireframe, gridSeries.m_wireframeType, steps, stepIndex, gridSeries.m_palette.m_type == PaletteType.Gradient);
				}
			}
			// shapes stays null when nothing was built; otherwise each primitive is drawn in the
			// order it was returned.
			if (shapes != null)
			{
				foreach (RenderPrimitive shape in shapes)
				{
					this.m_rdGDI.DrawPrimitive(shape, true);
				}
			}
		}

		/// <summary>
		/// The color, pattern and width of the series line style are copied into a new LineStyle,
		/// so later color changes made by amydn affect only the copy. The copy is disposed once the
		/// shapes have been created. WireframePalettedByY uses the color of the current palette
		/// step.
		/// </summary>
		private List<RenderPrimitive> amydl(float x, float y, float width, float height, float stepX, float stepY, LineStyle sourceLineStyle, WaterfallWireframeType wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient)
		{
			LineStyle lineStyle = new LineStyle(null);
			lineStyle.m_color = sourceLineStyle.m_color;
			lineStyle.m_enumPattern = sourceLineStyle.m_enumPattern;
			lineStyle.m_dWidth = sourceLineStyle.m_dWidth;
			if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
			{
				lineStyle.m_color = steps[stepIndex].m_color;
			}
			List<RenderPrimitive> shapes = null;
			switch (wireframeType)
			{
				case WaterfallWireframeType.Wireframe:
				{
					shapes = this.amydn(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lineStyle, gradient);
					break;
				}
				case WaterfallWireframeType.WireframePalettedByY:
				{
					shapes = this.amydn(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lineStyle, gradient);
					break;
				}
				case WaterfallWireframeType.WireframeSourcePointColored:
				{
					shapes = this.amydm(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
					break;
				}
				case WaterfallWireframeType.None:
				{
					break;
				}
			}
			lineStyle.Dispose();
			return shapes;
		}

		/// <summary>
		/// Same mapping as the waterfall overload, but dot types are also handled and amyyx is set
		/// to global::ElvaRo.RenderingDefinitions.LineJointMitering.amvim.
		/// </summary>
		private List<RenderPrimitive> amydl(float x, float y, float width, float height, float stepX, float stepY, LineStyle sourceLineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient)
		{
			LineStyle lineStyle = new LineStyle(null);
			lineStyle.m_color = sourceLineStyle.m_color;
			lineStyle.m_enumPattern = sourceLineStyle.m_enumPattern;
			lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			lineStyle.m_dWidth = sourceLineStyle.m_dWidth;
			List<RenderPrimitive> shapes = null;
			switch (wireframeType)
			{
				case SurfaceWireframeType3D.Dots:
				{
					// Plain dots turn off the gradient and use the line color. The height passed
					// on is half a row shorter than the cell.
					shapes = this.amydp(true, x, y, stepX, stepY, width, height - stepY / 2f, wireframeType, lineStyle.m_color, steps, stepIndex, false, false);
					break;
				}
				case SurfaceWireframeType3D.DotsPalettedByY:
				case SurfaceWireframeType3D.DotsPalettedByValue:
				{
					// Both paletted dot types pass the gradient flag on, but amydp keeps it only
					// for DotsPalettedByY.
					shapes = this.amydp(true, x, y, stepX, stepY, width, height - stepY / 2f, wireframeType, lineStyle.m_color, steps, stepIndex, gradient, false);
					break;
				}
				case SurfaceWireframeType3D.DotsSourcePointColored:
				{
					shapes = this.amydo(true, x, y, width, height, stepX, stepY);
					break;
				}
				case SurfaceWireframeType3D.Wireframe:
				case SurfaceWireframeType3D.WireframePalettedByY:
				case SurfaceWireframeType3D.WireframePalettedByValue:
				{
					// All three wireframe types share amydn, which chooses their colors from
					// wireframeType.
					shapes = this.amydn(x, y, width, height, stepX, stepY, wireframeType, steps, stepIndex, lineStyle, gradient);
					break;
				}
				case SurfaceWireframeType3D.WireframeSourcePointColored:
				{
					shapes = this.amydm(x, y, width, height, stepX, stepY, wireframeType, lineStyle);
					break;
				}
				case SurfaceWireframeType3D.None:
				{
					break;
				}
			}
			lineStyle.Dispose();
			return shapes;
		}

		/// <summary>
		/// Draws horizontal lines every stepY across the full width, then vertical lines split into
		/// stepY segments. Each line or segment takes a spectrum color based on its y position. The
		/// height is split into colorCount - 1 bands, and each color blends band into band + 1 by
		/// how far y lies through the band. Example: height 100 with 5 colors gives bands 25 high;
		/// y + 30 falls in band 1 at (30 - 25) / 25 * 100 = 20 percent.
		/// </summary>
		private List<RenderPrimitive> amydm(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
		{
			List<RenderPrimitive> shapes = new List<RenderPrimitive>();
			ColorRD fromColor = ColorRD.Red;
			ColorRD toColor = ColorRD.Violet;
			PointFloat[] points = new PointFloat[2];
			int colorCount = (int)LightningChart.ColorSpectrumArray.Length;
			float bandHeight = height / (float)(colorCount - 1);
			float bandStart = y;
			int band = 0;
			for (float lineY = y; lineY < y + height; lineY += stepY)
			{
				// Each row moves forward at most one band.
				if (bandStart + bandHeight < lineY)
				{
					bandStart += bandHeight;
					band++;
				}
				double percent = (double)(((lineY - bandStart) / bandHeight * 100f));
				fromColor = LightningChart.ColorSpectrumArray[band];
				toColor = LightningChart.ColorSpectrumArray[band + 1];
				points[0] = new PointFloat(x, lineY);
				points[1] = new PointFloat(x + width, lineY);
				// A new style is made for each line, copying anti-aliasing, joint, pattern, width
				// and pattern scale, and it is disposed right after CreateLine.
				LineStyle rowLineStyle = new LineStyle(null);
				rowLineStyle.m_color = fromColor.CalculateGradient(toColor, percent);
				rowLineStyle.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
				rowLineStyle.m_lineState = lineStyle.m_lineState;
				rowLineStyle.m_enumPattern = lineStyle.m_enumPattern;
				rowLineStyle.m_dWidth = lineStyle.m_dWidth;
				rowLineStyle.m_iPatternScale = lineStyle.m_iPatternScale;
				shapes.Add(this.m_rdGDI.CreateLine(points.RDConv(), true, rowLineStyle, false));
				rowLineStyle.Dispose();
			}
			for (float lineX = x; lineX < x + width; lineX += stepX)
			{
				bandStart = y;
				band = 0;
				for (float segmentY = y; segmentY < y + height; segmentY += stepY)
				{
					// The last segment is pulled back so that it ends at y + height. Example:
					// height 100, stepY 30: segmentY 90 becomes 70, giving 70..100, and the next
					// value, 100, ends the loop.
					if (y + height < segmentY + stepY)
					{
						segmentY = y + height - stepY;
					}
					if (bandStart + bandHeight < segmentY)
					{
						bandStart += bandHeight;
						band++;
					}
					double segmentPercent = (double)(((segmentY - bandStart) / bandHeight * 100f));
					fromColor = LightningChart.ColorSpectrumArray[band];
					toColor = LightningChart.ColorSpectrumArray[band + 1];
					points[0] = new PointFloat(lineX, segmentY);
					points[1] = new PointFloat(lineX, segmentY + stepY);
					LineStyle segmentLineStyle = new LineStyle(null);
					segmentLineStyle.m_color = fromColor.CalculateGradient(toColor, segmentPercent);
					segmentLineStyle.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
					segmentLineStyle.m_lineState = lineStyle.m_lineState;
					segmentLineStyle.m_enumPattern = lineStyle.m_enumPattern;
					segmentLineStyle.m_dWidth = lineStyle.m_dWidth;
					segmentLineStyle.m_iPatternScale = lineStyle.m_iPatternScale;
					shapes.Add(this.m_rdGDI.CreateLine(points.RDConv(), true, segmentLineStyle, false));
					segmentLineStyle.Dispose();
				}
			}
			return shapes;
		}

		/// <summary>
		/// startColor is the previous step's color, or the current step's color when stepIndex is
		/// 0. Wireframe uses the line's own color with no gradient. The paletted types set the line
		/// color to the current step's color, which changes the copy passed in by amydl.
		/// </summary>
		private List<RenderPrimitive> amydn(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, LineStyle lineStyle, bool gradient)
		{
			List<RenderPrimitive> shapes = new List<RenderPrimitive>();
			ColorRD endColor = steps[stepIndex].m_color;
			ColorRD startColor = (1 > stepIndex ? endColor : steps[stepIndex - 1].m_color);
			if (wireframeType == SurfaceWireframeType3D.Wireframe)
			{
				gradient = false;
				endColor = lineStyle.m_color;
			}
			else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
			{
				lineStyle.m_color = endColor;
			}
			PointFloat[] points = new PointFloat[2];
			double segment = 0;
			// With a gradient, each horizontal line is split into stepX segments colored from
			// startColor to endColor. Example: width 100, stepX 20 gives segmentCount 5, so
			// segment 2 gets 40 percent.
			double segmentCount = width / stepX;
			for (float lineY = y; lineY < y + height; lineY += stepY)
			{
				if (gradient)
				{
					segment = 0;
					for (float segmentX = x; segmentX < x + width - 1f; segmentX += stepX)
					{
						// The last segment is clamped so that it ends one pixel before the right
						// edge, at x + width - 1.
						if (x + width - 1f < segmentX + stepX)
						{
							segmentX = x + width - stepX - 1f;
						}
						double percent = (double)(100 * segment / segmentCount);
						points[0] = new PointFloat(segmentX, lineY);
						points[1] = new PointFloat(segmentX + stepX, lineY);
						LineStyle segmentLineStyle = new LineStyle(null);
						segmentLineStyle.m_color = startColor.CalculateGradient(endColor, percent);
						segmentLineStyle.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
						segmentLineStyle.m_lineState = lineStyle.m_lineState;
						segmentLineStyle.m_enumPattern = lineStyle.m_enumPattern;
						segmentLineStyle.m_dWidth = lineStyle.m_dWidth;
						segmentLineStyle.m_iPatternScale = lineStyle.m_iPatternScale;
						shapes.Add(this.m_rdGDI.CreateLine(points.RDConv(), true, segmentLineStyle, false));
						segmentLineStyle.Dispose();
						segment++;
					}
				}
				else
				{
					points[0] = new PointFloat(x, lineY);
					points[1] = new PointFloat(x + width, lineY);
					shapes.Add(this.m_rdGDI.CreateLine(points.RDConv(), true, lineStyle, false));
				}
			}
			// Vertical lines are drawn whole. With a gradient, each column is colored by its index
			// out of segmentCount, on the same scale as the horizontal segments.
			segment = 0;
			segmentCount = width / stepX;
			for (float lineX = x; lineX < x + width; lineX += stepX)
			{
				points[0] = new PointFloat(lineX, y);
				points[1] = new PointFloat(lineX, y + height);
				if (!gradient)
				{
					shapes.Add(this.m_rdGDI.CreateLine(points.RDConv(), true, lineStyle, false));
				}
				else
				{
					LineStyle columnLineStyle = new LineStyle(null);
					columnLineStyle.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
					columnLineStyle.m_lineState = lineStyle.m_lineState;
					columnLineStyle.m_enumPattern = lineStyle.m_enumPattern;
					columnLineStyle.m_dWidth = lineStyle.m_dWidth;
					columnLineStyle.m_iPatternScale = lineStyle.m_iPatternScale;
					double columnPercent = (double)(100 * segment / segmentCount);
					columnLineStyle.m_color = startColor.CalculateGradient(endColor, columnPercent);
					shapes.Add(this.m_rdGDI.CreateLine(points.RDConv(), true, columnLineStyle, false));
					columnLineStyle.Dispose();
					segment++;
				}
			}
			return shapes;
		}

		/// <summary>
		/// Builds one colored-point primitive with a dot at the center of each stepX by stepY cell,
		/// colored along ColorSpectrumArray. The arrays are sized for the whole grid. Example:
		/// width 50, stepX 10 gives (int)(5 + 1) = 6 columns.
		/// </summary>
		private List<RenderPrimitive> amydo(bool byColumns, float x, float y, float width, float height, float stepX, float stepY)
		{
			List<RenderPrimitive> shapes = new List<RenderPrimitive>();
			ColorRD fromColor = ColorRD.Red;
			ColorRD toColor = ColorRD.Violet;
			float columns = (float)((int)(width / stepX + 1f));
			float rows = (float)((int)(height / stepY + 1f));
			int capacity = (int)(Math.Max(1f, columns) * Math.Max(1f, rows));
			PointFloat[] points = new PointFloat[capacity];
			ColorRD[] colors = new ColorRD[capacity];
			int index = 0;
			int colorCount = (int)LightningChart.ColorSpectrumArray.Length;
			if (byColumns)
			{
				// By columns, the spectrum runs down the height. Rows stop half a step before the
				// bottom, so each dot center, dotY + stepY / 2, stays inside the cell area.
				float bandHeight = height / (float)(colorCount - 1);
				for (float dotX = 0f; dotX < width; dotX += stepX)
				{
					float bandStart = 0f;
					int band = 0;
					for (float dotY = 0f; dotY < height - stepY / 2f; dotY += stepY)
					{
						if (bandStart + bandHeight < dotY)
						{
							bandStart += bandHeight;
							band++;
						}
						double percent = (double)(((dotY - bandStart) / bandHeight * 100f));
						fromColor = LightningChart.ColorSpectrumArray[band];
						toColor = LightningChart.ColorSpectrumArray[band + 1];
						colors[index] = fromColor.CalculateGradient(toColor, percent);
						points[index++] = new PointFloat(x + dotX + stepX / 2f, y + dotY + stepY / 2f);
					}
				}
			}
			else
			{
				// Otherwise rows are filled from the bottom up, and the spectrum runs across the
				// width with the same band-and-percent blending.
				float bandWidth = width / (float)(colorCount - 1);
				for (float dotY = height; 0f < dotY - stepY / 2f; dotY -= stepY)
				{
					float bandStart = 0f;
					int band = 0;
					for (float dotX = 0f; dotX < width; dotX += stepX)
					{
						if (bandStart + bandWidth < dotX)
						{
							bandStart += bandWidth;
							band++;
						}
						double percent = (double)(((dotX - bandStart) / bandWidth * 100f));
						fromColor = LightningChart.ColorSpectrumArray[band];
						toColor = LightningChart.ColorSpectrumArray[band + 1];
						colors[index] = fromColor.CalculateGradient(toColor, percent);
						points[index++] = new PointFloat(x + dotX + stepX / 2f, y + dotY - stepY / 2f);
					}
				}
			}
			shapes.Add(this.m_rdGDI.CreateColoredPoints(points.RDConv(), colors));
			return shapes;
		}

		/// <summary>
		/// Builds one colored-point primitive of dots in palette colors. Plain Dots use dotColor.
		/// The other types use the current step's color, and only DotsPalettedByY blends from the
		/// previous step's color to it, one blend step per row or column. The amydl overload always
		/// passes byColumns true and ascending false.
		/// </summary>
		private List<RenderPrimitive> amydp(bool byColumns, float x, float y, float stepX, float stepY, float width, float height, SurfaceWireframeType3D wireframeType, ColorRD dotColor, List<PaletteStep> steps, int stepIndex, bool gradient, bool ascending)
		{
			ColorRD endColor = steps[stepIndex].m_color;
			ColorRD startColor = (1 > stepIndex ? endColor : steps[stepIndex - 1].m_color);
			float columns = (float)((int)(width / stepX + 1f));
			float rows = (float)((int)(height / stepY + 1f));
			int capacity = (int)(Math.Max(1f, columns) * Math.Max(1f, rows));
			if (wireframeType != SurfaceWireframeType3D.DotsPalettedByY)
			{
				gradient = false;
			}
			PointFloat[] points = new PointFloat[capacity];
			ColorRD[] colors = new ColorRD[capacity];
			ColorRD currentColor = endColor;
			if (wireframeType == SurfaceWireframeType3D.Dots)
			{
				currentColor = dotColor;
			}
			double line = 0;
			int index = 0;
			if (!byColumns)
			{
				if (!ascending)
				{
					// Rows run from the bottom up, and each dot sits half a step above its row's
					// value of dotY.
					for (float dotY = height; 0f < dotY - stepY / 2f; dotY -= stepY)
					{
						if (gradient)
						{
							double percent = (double)(100 * line / rows);
							currentColor = startColor.CalculateGradient(endColor, percent);
							line++;
						}
						for (float dotX = 0f; dotX < width; dotX += stepX)
						{
							colors[index] = currentColor;
							points[index++] = new PointFloat(x + dotX + stepX / 2f, y + dotY - stepY / 2f);
						}
					}
				}
				else
				{
					for (float dotY = 0f; dotY < height; dotY += stepY)
					{
						if (gradient)
						{
							double percent = (double)(100 * line / rows);
							currentColor = startColor.CalculateGradient(endColor, percent);
							line++;
						}
						for (float dotX = 0f; dotX < width; dotX += stepX)
						{
							colors[index] = currentColor;
							points[index++] = new PointFloat(x + dotX + stepX / 2f, y + dotY + stepY / 2f);
						}
					}
				}
			}
			else
			{
				// Columns run from right to left, from width down to 0 inclusive. With a gradient,
				// column n gets n / columns of the blend. Example: with 6 columns the third
				// column, where line is 2, gets 33.3 percent.
				for (float dotX = width; 0f <= dotX; dotX -= stepX)
				{
					if (gradient)
					{
						double percent = 100 * line / columns;
						currentColor = startColor.CalculateGradient(endColor, percent);
						line++;
					}
					for (float dotY = 0f; dotY < height; dotY += stepY)
					{
						colors[index] = currentColor;
						points[index++] = new PointFloat(x + dotX + stepX / 2f, y + dotY + stepY / 2f);
					}
				}
			}
			return new List<RenderPrimitive>(1)
			{
				this.m_rdGDI.CreateColoredPoints(points.RDConv(), colors)
			};
		}

		/// <summary>
		/// Any fill style other than FromSurfacePoints fills the whole rectangle once with fill.
		/// FromSurfacePoints stacks ColorSpectrumArray.Length - 1 bands of equal height from the
		/// top. Each band blends from one spectrum color to the next; for example, height 60 with 4
		/// colors gives three bands 20 high.
		/// </summary>
		private void FillScaleCellGDI(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD bounds)
		{
			if (fillStyle != SurfaceFillStyle.FromSurfacePoints)
			{
				this.FillRectangle(rect, fill, true);
				return;
			}
			float bandHeight = rect.Height / (float)(LightningChart.ColorSpectrumArray.Length - 1);
			float bandY = rect.Y;
			for (int i = 0; i < (int)LightningChart.ColorSpectrumArray.Length - 1; i++)
			{
				RectangleRD bandRect = new RectangleRD(rect.X, bandY, rect.Width, bandHeight);
				// The caller's fill is changed in place, so it keeps the colors of the last band
				// after the call.
				fill.m_color = LightningChart.ColorSpectrumArray[i + 1];
				fill.m_colorGradient = LightningChart.ColorSpectrumArray[i];
				this.FillRectangle(bandRect, fill, true);
				bandY += bandHeight;
			}
		}
	}
}
